// Stand-in for Unity's Social API (Game Center / Google Play Games sign-in): a local user that signs in on this machine, reported scores kept per leaderboard
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get; private set; }
			public string userName { get { return "Local user"; } }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				Debug.Log("[Social stand-in] signed in as " + userName);
				if (callback != null)
					callback(true);
			}
		}

		static readonly LocalUser _localUser = new LocalUser();

		// Scores reported, per leaderboard id.
		public static Dictionary<string, List<long>> reportedScores = new Dictionary<string, List<long>>();

		public static ILocalUser localUser { get { return _localUser; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = _localUser.authenticated;
			Debug.Log("[Social stand-in] score " + score + (ok ? " reported to leaderboard " : " not reported (not signed in) to leaderboard ") + board);
			if (ok)
			{
				if (!reportedScores.ContainsKey(board))
					reportedScores[board] = new List<long>();
				reportedScores[board].Add(score);
			}
			if (callback != null)
				callback(ok);
		}
	}
}
