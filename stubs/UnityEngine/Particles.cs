// Stand-in for the engine (UnityEngine): ParticleSystem. No particle is made: play state and the
// values set are kept. A system that doesn't loop stops playing once its duration and the
// lifetime of its last particles have passed in game time.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle { }

		const float Duration = 5f;
		bool playing;
		float playStart;

		public bool loop { get; set; } = true;
		public float startLifetime { get; set; } = 5f;
		public float startSize { get; set; } = 1f;

		public bool isPlaying
		{
			get { return playing && (loop || Time.time < playStart + Duration + startLifetime); }
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem s in Systems(withChildren))
				if (!s.isPlaying) { s.playing = true; s.playStart = Time.time; }
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem s in Systems(withChildren)) s.playing = false;
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}
}
