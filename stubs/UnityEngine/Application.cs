// Stand-in for the engine (UnityEngine): Application. persistentDataPath comes from the LOF_DATA_PATH
// setting (an environment variable) so that each run and test can have its own folder; Quit ends
// the stand-in's loop after OnApplicationQuit.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("LOF_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LoF");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static string dataPath { get { return AppDomain.CurrentDomain.BaseDirectory; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }

		public static void Quit()
		{
			if (EngineLoop.quitRequested) return;
			EngineLoop.Broadcast("OnApplicationQuit");
			EngineLoop.quitRequested = true;
		}

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
		public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null) handler(condition, stackTrace, type);
		}
		internal static void ResetEvents() { logMessageReceived = null; }
	}
}
