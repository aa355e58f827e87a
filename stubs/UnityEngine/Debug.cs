// Stand-in for the engine (UnityEngine): Debug writes the log to standard output and raises
// Application.logMessageReceived, as the engine's log does.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Debug prefixes each logged message by its type, prints it to standard output and passes it
	/// to Application.RaiseLog.
	/// </summary>
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context is ignored here, while Unity uses it to highlight the object in the Editor.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			Emit(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}
		public static void LogAssertion(object message) { Write(LogType.Assert, message); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
		/// <summary>
		/// Does nothing here; in Unity it pauses the Editor.
		/// </summary>
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }

		static void Write(LogType type, object message) { Emit(type, message == null ? "Null" : message.ToString(), ""); }

		static void Emit(LogType type, string text, string stackTrace)
		{
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[warning] " : "[" + type.ToString().ToLowerInvariant() + "] ";
			Console.Out.WriteLine(prefix + text);
			if (stackTrace.Length > 0) Console.Out.WriteLine(stackTrace);
			Application.RaiseLog(text, stackTrace, type);
		}
	}
}
