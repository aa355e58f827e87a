// What the boot scenes hold, built as the engine would load them: each object inactive while its
// components are added and their references set, then activated (Awake, OnEnable). Classes that
// are not in the game's build yet are named in the log and left out.
using System;
using System.Reflection;
using UnityEngine;

static class BootScenes
{
	public const string FirstScene = "Loader";
	static readonly Assembly game = Assembly.Load("Assembly-CSharp");

	public static void Register()
	{
		EngineLoop.sceneBuilders[FirstScene] = BuildLoader;
		EngineLoop.sceneBuilders["LOADSCENE"] = BuildLoadingScene;
	}

	// The first scene: the loader with its three panels, hidden by its Awake.
	static void BuildLoader()
	{
		GameObject loader = new GameObject("Loader");
		loader.SetActive(false);
		Component script = Add(loader, "scr_minimalistLoader");
		Set(script, "downloaderPrompt", Child(loader, "DownloaderPrompt"));
		Set(script, "background", Child(loader, "Background"));
		Set(script, "error", Child(loader, "Error"));
		loader.SetActive(true);
	}

	// LOADSCENE: the loading manager, its video manager, the UI root and the two prefabs it adds.
	static void BuildLoadingScene()
	{
		GameObject root = new GameObject("UI Root");
		GameObject manager = new GameObject("LoadingSceneManager");
		manager.SetActive(false);
		Component script = Add(manager, "scr_loadingSceneManager");
		GameObject video = new GameObject("VideoManager");
		Set(script, "videoManager", Add(video, "scr_VideoManager"));
		Set(script, "UIRoot", root);
		Set(script, "fontCacherPrefab", Prefab("FontCacher"));
		Set(script, "panelLoadingPrefab", Prefab("Panel_Loading"));
		manager.SetActive(true);
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	// A prefab asset: kept out of the scene under an inactive holder, so that only its clones run.
	static GameObject prefabs;
	static GameObject Prefab(string name)
	{
		if (prefabs == null)
		{
			prefabs = new GameObject("[prefabs]");
			prefabs.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(prefabs);
		}
		return Child(prefabs, name);
	}

	static Component Add(GameObject go, string typeName)
	{
		Type type = game.GetType(typeName);
		if (type == null)
		{
			Debug.LogWarning("[host] " + typeName + " is not in the game's build yet");
			return null;
		}
		return go.AddComponent(type);
	}

	static void Set(Component component, string field, object value)
	{
		if (component == null) return;
		component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
	}
}
