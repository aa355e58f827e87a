// Stand-in for the engine (UnityEngine): Resources. Engine assets are not written, so a load finds
// only what the start program or a test put in assets (what the project's Resources folders would
// hold, by path); anything else answers null, as the engine does for an asset that isn't there.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>The assets by path under Resources, without extension ("Panels/Panel_Level").</summary>
		public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			return assets.TryGetValue(path, out asset) && asset && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object[] LoadAll(string path) { return LoadAll<Object>(path); }
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var found = new List<T>();
			string folder = path.TrimEnd('/') + "/";
			foreach (var pair in assets)
				if ((pair.Key == path || pair.Key.StartsWith(folder)) && pair.Value && pair.Value is T) found.Add((T)pair.Value);
			return found.ToArray();
		}
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
	}
}
