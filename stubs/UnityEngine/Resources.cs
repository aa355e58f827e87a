// Stand-in for the engine (UnityEngine): Resources. The engine's assets are not written, so the
// Resources folders hold only what the start program or a test puts in `assets` (by path, as
// under a Resources folder); a load of anything else answers null, as the engine does for an
// asset that isn't there.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>What the Resources folders hold, by path without extension ("Panels/Panel_Card").</summary>
		public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static Object Load(string path) { Object asset; return assets.TryGetValue(path, out asset) && asset != null ? asset : null; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset = Load(path);
			// A component type finds the component on a prefab, as the engine does.
			if (asset is GameObject && typeof(Component).IsAssignableFrom(systemTypeInstance)) return ((GameObject)asset).GetComponent(systemTypeInstance);
			return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object[] LoadAll(string path) { return LoadAll<Object>(path); }
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var found = new List<T>();
			foreach (var pair in assets)
				if ((pair.Key.StartsWith(path + "/") || path == "") && pair.Value is T && pair.Value != null) found.Add((T)pair.Value);
			return found.ToArray();
		}
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
	}
}
