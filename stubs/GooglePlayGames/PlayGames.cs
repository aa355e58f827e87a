// Stand-in for Google Play Games (namespaces GooglePlayGames and GooglePlayGames.BasicApi): the
// platform keeps its configuration and flags; there is no Play Games service here, so signing in
// always answers failure to its callback.
using System;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;
		readonly PlayGamesClientConfiguration configuration;
		bool activated;

		PlayGamesPlatform(PlayGamesClientConfiguration configuration) { this.configuration = configuration; }

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get { if (instance == null) instance = new PlayGamesPlatform(new PlayGamesClientConfiguration()); return instance; }
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance = new PlayGamesPlatform(configuration);
		}

		public static PlayGamesPlatform Activate()
		{
			Instance.activated = true;
			return instance;
		}

		/// <summary>There is no Play Games service to reach: the callback gets false.</summary>
		public void Authenticate(Action<bool> callback, bool silent)
		{
			if (DebugLogEnabled) Debug.Log("[Play Games] " + (silent ? "silent" : "interactive") + " sign-in: no Play Games service" + (activated ? "" : " (platform not activated)"));
			if (callback != null) callback(false);
		}
	}
}
