// Stand-in for the engine (UnityEngine): Application. persistentDataPath comes from the LOF_DATA_PATH
// setting (an environment variable) so that each run and test can have its own folder; Quit ends
// the stand-in's loop after OnApplicationQuit. targetFrameRate is stored only (the loop's frames
// last EngineLoop.frameTime); systemLanguage is this machine's.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WP8Player = 21, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32 }

	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
		English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19,
		Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
		Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39,
		ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
	}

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
		/// <summary>
		/// The folder that holds the running assembly, unlike a Unity player, where dataPath is the
		/// game's data folder.
		/// </summary>
		public static string dataPath { get { return AppDomain.CurrentDomain.BaseDirectory; } }
		/// <summary>
		/// This is settable here, unlike Unity, where platform is read-only; it starts as
		/// LinuxPlayer.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		/// <summary>
		/// These are fixed values, as in a built player, unlike Unity's editor, where isEditor is
		/// true and isPlaying is false outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>The language of this machine's user interface culture (English for the invariant one).</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo culture = CultureInfo.CurrentUICulture;
				string iso = culture.TwoLetterISOLanguageName;
				if (iso == "iv" || iso == "en") return SystemLanguage.English;
				if (iso == "zh") return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
				string[] isoCodes = { "af", "ar", "eu", "be", "bg", "ca", "zh", "cs", "da", "nl", "en", "et", "fo", "fi", "fr", "de", "el", "he", "hu", "is",
					"id", "it", "ja", "ko", "lv", "lt", "nb", "pl", "pt", "ro", "ru", "hr", "sk", "sl", "es", "sv", "th", "tr", "uk", "vi" };
				int i = Array.IndexOf(isoCodes, iso == "no" || iso == "nn" ? "nb" : iso == "sr" || iso == "bs" ? "hr" : iso);
				return i >= 0 ? (SystemLanguage)i : SystemLanguage.Unknown;
			}
		}

		public static void Quit()
		{
			if (EngineLoop.quitRequested) return;
			EngineLoop.Broadcast("OnApplicationQuit");
			EngineLoop.quitRequested = true;
		}

		/// <summary>
		/// This only logs the URL, unlike Unity, which hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
		public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return SceneManagement.SceneManager.LoadSceneAsync(levelName, SceneManagement.LoadSceneMode.Additive); }

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null) handler(condition, stackTrace, type);
		}
		internal static void ResetEvents() { logMessageReceived = null; targetFrameRate = -1; }
	}
}
