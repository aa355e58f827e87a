// Stand-in for the engine (UnityEngine): Time, advanced by the stand-in's frame loop on virtual time.
namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;
		static bool inFixed;
		static float frameTime, frameDelta, frameUnscaledDelta, unscaled, fixedT;

		public static float timeScale { get { return scale; } set { scale = Mathf.Max(0f, value); } }
		public static float time { get { return inFixed ? fixedT : frameTime; } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }
		public static float unscaledTime { get { return unscaled; } }
		public static float unscaledDeltaTime { get { return frameUnscaledDelta; } }
		public static float realtimeSinceStartup { get { return unscaled; } }
		public static float timeSinceLevelLoad { get { return frameTime - levelLoadTime; } }
		public static float fixedTime { get { return fixedT; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		/// <summary>
		/// No smoothing here: this is the frame's deltaTime; Unity gives a smoothed average over
		/// recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return frameDelta; } }
		public static int frameCount { get; private set; }
		public static bool inFixedTimeStep { get { return inFixed; } }
		internal static float levelLoadTime;

		internal static void Advance(float unscaledStep)
		{
			frameCount++;
			frameUnscaledDelta = unscaledStep;
			unscaled += unscaledStep;
			frameDelta = Mathf.Min(unscaledStep, maximumDeltaTime) * scale;
			frameTime += frameDelta;
		}
		internal static void BeginFixed() { fixedT += fixedDeltaTime; inFixed = true; }
		internal static void EndFixed() { inFixed = false; }
		internal static void Reset()
		{
			scale = 1f; inFixed = false; frameTime = frameDelta = frameUnscaledDelta = unscaled = fixedT = levelLoadTime = 0f;
			fixedDeltaTime = 0.02f; maximumDeltaTime = 0.3333333f; frameCount = 0;
		}
	}
}
