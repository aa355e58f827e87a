// Stand-in for the engine (UnityEngine): Social and UnityEngine.SocialPlatforms. There is no game
// service here: the local user is not signed in, signing in fails and reports are not sent (the
// callbacks get false).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		sealed class LocalUser : ILocalUser
		{
			public bool authenticated { get { return false; } }
			public void Authenticate(Action<bool> callback)
			{
				Debug.Log("[engine] Social: no game service, sign-in failed");
				if (callback != null) callback(false);
			}
		}

		static readonly ILocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("[engine] Social: achievement " + achievementID + " at " + progress + " not reported (not signed in)");
			if (callback != null) callback(false);
		}
	}
}
