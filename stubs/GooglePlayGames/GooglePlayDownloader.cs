// Stand-in for the Google Play expansion file downloader (GooglePlayDownloader): this is never the
// Android build, so it says so and finds no expansion files.
using UnityEngine;

public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid() { return false; }

	public static string GetExpansionFilePath() { return null; }

	public static string GetMainOBBPath(string expansionFilePath) { return null; }

	public static void FetchOBB() { Debug.Log("[GooglePlayDownloader] Not on Android: nothing to fetch."); }
}
