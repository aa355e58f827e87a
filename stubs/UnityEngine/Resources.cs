// Stand-in for the engine (UnityEngine): Resources. No engine assets are here: a load answers what
// the start program or a test put in `assets` under that path (the prefab a Resources folder would
// hold), else null, as the engine does for an asset that isn't there.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>What the Resources folders would hold, by path without extension.</summary>
		public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static Object Load(string path) { Object asset; return assets.TryGetValue(path, out asset) ? asset : null; }
		public static Object Load(string path, Type systemTypeInstance) { Object asset = Load(path); return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null; }
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		public static Object[] LoadAll(string path) { return LoadAll<Object>(path); }
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var found = new List<T>();
			foreach (var pair in assets)
				if ((pair.Key == path || pair.Key.StartsWith(path.TrimEnd('/') + "/")) && pair.Value is T) found.Add((T)pair.Value);
			return found.ToArray();
		}
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
	}
}
