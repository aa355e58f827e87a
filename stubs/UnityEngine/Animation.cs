// Stand-in for the engine (UnityEngine): Animator and the legacy Animation. Nothing is animated:
// parameters, speed and the state last played are kept and read back. No state machine runs, so a
// state is entered only by Play, and each state has the one-second length of a state with no clip;
// its time runs with the scaled game time times speed while the animator is active and enabled.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		class LayerState { public int hash; public float startTime; public float elapsed; }

		readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		readonly Dictionary<int, int> ints = new Dictionary<int, int>();
		readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();
		float playSpeed = 1f;
		float mark;
		bool running;

		public bool applyRootMotion { get; set; }
		public float speed
		{
			get { return playSpeed; }
			set { Settle(); playSpeed = value; }
		}

		public static int StringToHash(string name) { return (int)Crc32(name); }

		public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { bools[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { bool b; return bools.TryGetValue(id, out b) && b; }
		public void SetInteger(string name, int value) { ints[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { ints[id] = value; }
		/// <summary>Stays set: no transition runs to use it up.</summary>
		public void SetTrigger(string name) { bools[StringToHash(name)] = true; }
		public void SetTrigger(int id) { bools[id] = true; }
		public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Settle();
			LayerState s = Layer(layer < 0 ? 0 : layer);
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (s.hash == stateNameHash) return;
				normalizedTime = 0f;
			}
			s.hash = stateNameHash;
			s.startTime = normalizedTime;
			s.elapsed = 0f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Settle();
			LayerState s = Layer(layerIndex);
			return new AnimatorStateInfo(s.hash, s.startTime + s.elapsed / AnimatorStateInfo.EmptyStateLength);
		}

		LayerState Layer(int index)
		{
			LayerState s;
			if (!layers.TryGetValue(index, out s)) layers[index] = s = new LayerState();
			return s;
		}

		// Moves every layer's time up to now.
		void Settle()
		{
			float now = Time.time;
			if (running)
				foreach (LayerState s in layers.Values) s.elapsed += (now - mark) * playSpeed;
			mark = now;
		}
		internal override void Enabled() { Settle(); running = true; }
		internal override void Disabled() { Settle(); running = false; }

		static uint[] crcTable;
		static uint Crc32(string text)
		{
			if (crcTable == null)
			{
				var table = new uint[256];
				for (uint i = 0; i < 256; i++)
				{
					uint c = i;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[i] = c;
				}
				crcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(text ?? "")) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}

	public struct AnimatorStateInfo
	{
		internal const float EmptyStateLength = 1f;
		readonly int hash;
		readonly float time;

		internal AnimatorStateInfo(int shortNameHash, float normalizedTime) { hash = shortNameHash; time = normalizedTime; }

		public int shortNameHash { get { return hash; } }
		public float normalizedTime { get { return time; } }
		public float length { get { return EmptyStateLength; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == hash; }
	}

	/// <summary>The legacy animation component: Play is recorded, nothing moves.</summary>
	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public bool Play() { isPlaying = true; return true; }
	}
}
