// Stand-in for the engine (UnityEngine.SceneManagement): records the active scene and raises the
// scene-loaded callback. Scene content is not written: what a scene holds is built by the
// EngineLoop.sceneBuilders entry of its name, if any (the start program and tests add them).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		readonly string sceneName;
		internal Scene(string name) { sceneName = name; }
		public string name { get { return sceneName; } }
		public int buildIndex { get { return SceneManager.BuildIndexOf(sceneName); } }
		public bool isLoaded { get { return sceneName != null && SceneManager.loaded.Contains(sceneName); } }
		public bool IsValid() { return sceneName != null; }
		public static bool operator ==(Scene a, Scene b) { return a.sceneName == b.sceneName; }
		public static bool operator !=(Scene a, Scene b) { return a.sceneName != b.sceneName; }
		public override bool Equals(object o) { return o is Scene && (Scene)o == this; }
		public override int GetHashCode() { return sceneName == null ? 0 : sceneName.GetHashCode(); }
	}

	public static class SceneManager
	{
		internal static string activeSceneName = "";
		internal static readonly List<string> loaded = new List<string>();
		static readonly List<string> buildOrder = new List<string>();
		static readonly List<KeyValuePair<string, LoadSceneMode>> pending = new List<KeyValuePair<string, LoadSceneMode>>();
		static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		public static int sceneCount { get { return loaded.Count; } }

		internal static int BuildIndexOf(string name)
		{
			if (name == null) return -1;
			// Any new name gets the next index in order of first use here; Unity takes indices
			// from the build settings and gives -1 for a scene not listed there.
			if (!buildOrder.Contains(name)) buildOrder.Add(name);
			return buildOrder.IndexOf(name);
		}

		public static Scene GetActiveScene() { return new Scene(activeSceneName); }
		public static Scene GetSceneByName(string name) { return new Scene(loaded.Contains(name) ? name : null); }
		public static bool SetActiveScene(Scene scene) { if (!scene.isLoaded) return false; Scene old = GetActiveScene(); activeSceneName = scene.name; if (activeSceneChanged != null) activeSceneChanged(old, scene); return true; }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex < buildOrder.Count ? buildOrder[sceneBuildIndex] : sceneBuildIndex.ToString(), LoadSceneMode.Single); }
		/// <summary>
		/// Any name is queued and loaded at the frame's end, with or without a builder; Unity logs
		/// an error and loads nothing for a scene not in the build settings.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode) { pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode)); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			LoadScene(sceneName, mode);
			var op = new AsyncOperation();
			pendingOps.Add(op);
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			// The scene goes at once and the operation is done before it is returned; Unity
			// unloads over later frames.
			Unload(sceneName);
			op.Complete();
			return op;
		}

		static void Unload(string sceneName)
		{
			foreach (GameObject go in EngineLoop.AllGameObjects())
				if (!go.destroyed && go.transform.parent == null && go.sceneName == sceneName && !go.dontDestroyOnLoad) go.DestroyNow();
			if (loaded.Remove(sceneName) && sceneUnloaded != null) sceneUnloaded(new Scene(sceneName));
		}

		// Called by the loop at the end of a frame: the engine loads a scene the frame after it is asked.
		internal static void ProcessPendingLoad()
		{
			while (pending.Count > 0)
			{
				var next = pending[0];
				pending.RemoveAt(0);
				Load(next.Key, next.Value);
			}
			foreach (AsyncOperation op in pendingOps.ToArray()) op.Complete();
			pendingOps.Clear();
		}

		/// <summary>Loads a scene now: what the start program does for the first scene.</summary>
		public static void Load(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				EngineLoop.UnloadScene();
				foreach (string s in loaded.ToArray()) if (sceneUnloaded != null) sceneUnloaded(new Scene(s));
				loaded.Clear();
			}
			loaded.Add(sceneName);
			string previous = activeSceneName;
			if (mode == LoadSceneMode.Single) { activeSceneName = sceneName; Time.levelLoadTime = Time.time; }
			Debug.Log("[engine] scene loaded: " + sceneName + " (" + mode + ")");
			Action build;
			string saved = activeSceneName;
			activeSceneName = sceneName;
			if (EngineLoop.sceneBuilders.TryGetValue(sceneName, out build)) build();
			activeSceneName = saved;
			if (mode == LoadSceneMode.Single)
			{
				if (activeSceneChanged != null) activeSceneChanged(new Scene(previous), new Scene(sceneName));
				EngineLoop.Broadcast("OnLevelWasLoaded", BuildIndexOf(sceneName));
			}
			if (sceneLoaded != null) sceneLoaded(new Scene(sceneName), mode);
		}

		internal static void Reset()
		{
			activeSceneName = ""; loaded.Clear(); pending.Clear(); pendingOps.Clear();
			sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
}
