// Stand-in for the engine (UnityEngine): Screen, Resolution, QualitySettings and SystemInfo. No
// window is opened: the screen is a 1920x1080 display at 60 Hz whose resolution and quality
// settings are stored and read back; like the engine, the window's size and mode are kept in the
// PlayerPrefs and the next start opens with them. SystemInfo reports this machine where it can.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		const int DesktopWidth = 1920, DesktopHeight = 1080, DesktopRefresh = 60;
		static int w, h, refresh;
		static bool full;

		static Screen() { Reset(); }
		const string WidthKey = "Screenmanager Resolution Width", HeightKey = "Screenmanager Resolution Height", FullKey = "Screenmanager Is Fullscreen mode";

		internal static void Reset()
		{
			w = PlayerPrefs.GetInt(WidthKey, DesktopWidth);
			h = PlayerPrefs.GetInt(HeightKey, DesktopHeight);
			refresh = DesktopRefresh;
			full = PlayerPrefs.GetInt(FullKey, 1) == 1;
		}

		static void Store()
		{
			PlayerPrefs.SetInt(WidthKey, w);
			PlayerPrefs.SetInt(HeightKey, h);
			PlayerPrefs.SetInt(FullKey, full ? 1 : 0);
		}

		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static float dpi { get { return 96f; } }
		public static bool fullScreen { get { return full; } set { full = value; Store(); } }

		/// <summary>The display's mode: the one set while full screen, the desktop's in a window.</summary>
		public static Resolution currentResolution
		{
			get { return full ? Make(w, h, refresh) : Make(DesktopWidth, DesktopHeight, DesktopRefresh); }
		}

		/// <summary>The full-screen modes of the display, smallest first.</summary>
		public static Resolution[] resolutions
		{
			get
			{
				int[,] modes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 1024 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };
				var list = new Resolution[modes.GetLength(0)];
				for (int i = 0; i < list.Length; i++) list[i] = Make(modes[i, 0], modes[i, 1], DesktopRefresh);
				return list;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			w = Mathf.Max(1, width);
			h = Mathf.Max(1, height);
			refresh = preferredRefreshRate > 0 ? preferredRefreshRate : DesktopRefresh;
			full = fullscreen;
			Store();
		}

		static Resolution Make(int width, int height, int rate) { return new Resolution { width = width, height = height, refreshRate = rate }; }
	}

	public static class QualitySettings
	{
		static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		static int level;

		static QualitySettings() { Reset(); }
		internal static void Reset() { level = levelNames.Length - 1; vSyncCount = 1; }

		public static string[] names { get { return (string[])levelNames.Clone(); } }
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, levelNames.Length - 1); }
		public static int vSyncCount { get; set; }
	}

	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	/// <summary>This machine as the engine would report it; there is no graphics device, so the
	/// graphics values are 0.</summary>
	public static class SystemInfo
	{
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel
		{
			get
			{
				string product = ReadLine("/sys/class/dmi/id/product_name"), vendor = ReadLine("/sys/class/dmi/id/sys_vendor");
				if (string.IsNullOrEmpty(product)) return "PC";
				return string.IsNullOrEmpty(vendor) ? product : product + " (" + vendor + ")";
			}
		}
		public static string processorType
		{
			get
			{
				Match m = Regex.Match(ReadAll("/proc/cpuinfo"), @"^(model name|Hardware)\s*:\s*(.+)$", RegexOptions.Multiline);
				if (m.Success) return m.Groups[2].Value.Trim();
				return Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? RuntimeInformation.ProcessArchitecture + " processor";
			}
		}
		/// <summary>The memory of the machine, in megabytes.</summary>
		public static int systemMemorySize
		{
			get
			{
				Match m = Regex.Match(ReadAll("/proc/meminfo"), @"^MemTotal:\s*(\d+)\s*kB", RegexOptions.Multiline);
				return m.Success ? (int)(long.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) / 1024) : 0;
			}
		}
		public static int graphicsMemorySize { get { return 0; } }
		public static int graphicsShaderLevel { get { return 0; } }

		static string ReadAll(string path) { try { return File.Exists(path) ? File.ReadAllText(path) : ""; } catch (IOException) { return ""; } catch (UnauthorizedAccessException) { return ""; } }
		static string ReadLine(string path) { return ReadAll(path).Trim(); }
	}
}
