// Stand-in for the FMOD engine integration (namespace FMODUnity, plus the older FMODAsset and
// FMOD_Listener): the runtime manager that owns the two systems and makes event instances, the
// conversion of an object's place to 3D attributes, and the bank loader component.
using UnityEngine;

namespace FMODUnity
{
	public static class RuntimeManager
	{
		static FMOD.System lowlevelSystem;
		static FMOD.Studio.System studioSystem;

		public static FMOD.System LowlevelSystem
		{
			get { if (lowlevelSystem == null) lowlevelSystem = new FMOD.System(); return lowlevelSystem; }
		}

		public static FMOD.Studio.System StudioSystem
		{
			get { if (studioSystem == null) studioSystem = new FMOD.Studio.System(); return studioSystem; }
		}

		/// <summary>
		/// A new instance on every call. The path is an event path ("event:/...") or an event id in
		/// braces ("{...}"); anything else names no event, is logged, and gives null.
		/// </summary>
		public static FMOD.Studio.EventInstance CreateInstance(string path)
		{
			if (!IsEventPath(path))
			{
				Debug.LogWarning("[FMOD] Event not found: " + path);
				return null;
			}
			return new FMOD.Studio.EventInstance(path);
		}

		static bool IsEventPath(string path)
		{
			if (string.IsNullOrEmpty(path)) return false;
			if (path.StartsWith("event:/")) return path.Length > "event:/".Length;
			global::System.Guid id;
			return path.StartsWith("{") && path.EndsWith("}") && FMOD.Studio.Util.ParseID(path, out id) == FMOD.RESULT.OK;
		}
	}

	public static class RuntimeUtils
	{
		static FMOD.VECTOR ToFMODVector(Vector3 v)
		{
			return new FMOD.VECTOR { x = v.x, y = v.y, z = v.z };
		}

		/// <summary>The object's world position and orientation, and the body's velocity when one is given.</summary>
		public static FMOD.ATTRIBUTES_3D To3DAttributes(GameObject go, Rigidbody rigidbody)
		{
			Transform t = go.transform;
			return new FMOD.ATTRIBUTES_3D
			{
				position = ToFMODVector(t.position),
				forward = ToFMODVector(t.forward),
				up = ToFMODVector(t.up),
				velocity = ToFMODVector(rigidbody != null ? rigidbody.velocity : Vector3.zero)
			};
		}
	}

	/// <summary>Keeps whether its banks are loaded; there is no bank data to read.</summary>
	public class StudioBankLoader : MonoBehaviour
	{
		bool loaded;

		public void Load() { loaded = true; }
		public void Unload() { loaded = false; }
	}
}

/// <summary>An event reference kept as an asset: its event id ("{...}") and path ("event:/...").</summary>
public class FMODAsset : ScriptableObject
{
	public string id;
	public string path;
}

/// <summary>Marks the object that hears the events. Nothing is heard here, so it only marks.</summary>
public class FMOD_Listener : MonoBehaviour
{
}
