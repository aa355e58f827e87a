// Stand-in for the engine (UnityEngine): Resources. No engine assets are here: a load answers what
// the start program or a test put in assets (as the project's Resources folders would hold it),
// else null, as the engine does for an asset that isn't there.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>What the Resources folders would hold, by path without extension: filled by the start program or a test.</summary>
		public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static Object Load(string path) { Object asset; return assets.TryGetValue(path, out asset) && asset ? asset : null; }
		public static Object Load(string path, Type systemTypeInstance) { Object asset = Load(path); return asset && systemTypeInstance.IsInstanceOfType(asset) ? asset : null; }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object[] LoadAll(string path) { return new Object[0]; }
		public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
	}
}
