// Stand-in for the engine (UnityEngine): ScriptableObject, TextAsset and WWW, and a little of
// UnityEngine.Networking. There is no network: WWW reads file:// URLs from the disk and fails for
// anything else; a UnityWebRequest finishes with an error.
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("Instance of " + (type == null ? "null" : type.Name) + " couldn't be created because it is not a ScriptableObject type or is abstract.");
				return null;
			}
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			so.Message("Awake");
			so.Message("OnEnable");
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		void Message(string name)
		{
			for (Type t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m == null) continue;
				try { m.Invoke(this, null); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, this); }
				return;
			}
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset() : this("") { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }

		public string text { get { return Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return (byte[])data.Clone(); } }
		public override string ToString() { return text; }
	}

	/// <summary>A download: done at once, with the file's content for a file:// URL and an error otherwise.</summary>
	public class WWW : CustomYieldInstruction
	{
		byte[] data = new byte[0];

		public WWW(string url)
		{
			Uri uri;
			if (url != null && Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
			{
				string path = uri.LocalPath;
				try { data = File.ReadAllBytes(path); }
				catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { error = "Couldn't open file " + path; }
			}
			else error = "Cannot connect to destination host";
		}

		/// <summary>
		/// The version is ignored and nothing is cached, unlike Unity, which keeps downloads in a
		/// cache by version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public byte[] bytes { get { return (byte[])data.Clone(); } }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public override bool keepWaiting { get { return !isDone; } }
	}
}

namespace UnityEngine.Networking
{
	public class UnityWebRequest
	{
		public UnityWebRequest(string url) { this.url = url; }
		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

		public string url { get; private set; }
		public bool isDone { get; private set; }
		public string error { get; private set; }
		/// <summary>
		/// This is true whenever error is set, unlike Unity, where an HTTP error status sets error
		/// but leaves isNetworkError false.
		/// </summary>
		public bool isNetworkError { get { return error != null; } }

		public AsyncOperation SendWebRequest()
		{
			error = "Cannot connect to destination host";
			isDone = true;
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}
}
