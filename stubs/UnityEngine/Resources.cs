// Stand-in for the engine (UnityEngine): Resources. No engine assets are written, so a load answers
// null, as the engine does for an asset that isn't there, unless the start program or a test has
// put an asset at that path in Resources.assets (what a Resources folder of the project would hold).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>The assets of the Resources folders, by path without extension ("Panels/Panel_Level").</summary>
		public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static Object Load(string path) { Object asset; return path != null && assets.TryGetValue(path, out asset) && asset ? asset : null; }
		public static Object Load(string path, Type systemTypeInstance) { Object asset = Load(path); return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null; }
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		public static Object[] LoadAll(string path) { return LoadAll<Object>(path); }
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> found = new List<T>();
			foreach (var pair in assets)
				if ((pair.Key == path || pair.Key.StartsWith(path.TrimEnd('/') + "/")) && pair.Value is T && pair.Value) found.Add((T)pair.Value);
			return found.ToArray();
		}
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
		internal static void Reset() { assets.Clear(); }
	}
}
