// Stand-in for Unity's social platform API (UnityEngine.Social, Play Games / Game Center behind it).
// A device with no game service: Authenticate fails and reports answer false, unless a test names a
// signed-in player (Social.TestPlayerName). Reported scores and progress are kept for a test to read.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public class LocalUser
	{
		public bool authenticated { get; internal set; }
		public string userName { get; internal set; } = string.Empty;
		public string id { get; internal set; } = "0";
		public bool underage { get; internal set; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = Social.TestPlayerName != null;
			if (authenticated)
				userName = Social.TestPlayerName;
			if (callback != null)
				callback(authenticated);
		}
	}

	public class Leaderboard
	{
		public string id;
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static LocalUser localUser { get; private set; } = new LocalUser();

		/// <summary>The game-service player a test puts on the device; null: no service, sign-in fails.</summary>
		public static string TestPlayerName;
		/// <summary>Scores asked to be reported: (leaderboard id, score).</summary>
		public static readonly List<KeyValuePair<string, long>> ReportedScores = new List<KeyValuePair<string, long>>();
		/// <summary>Achievement progress asked to be reported: (achievement id, percent).</summary>
		public static readonly List<KeyValuePair<string, double>> ReportedProgress = new List<KeyValuePair<string, double>>();

		public static void ShowLeaderboardUI() { }

		public static void ShowAchievementsUI() { }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			ReportedScores.Add(new KeyValuePair<string, long>(board, score));
			if (callback != null)
				callback(localUser.authenticated);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			ReportedProgress.Add(new KeyValuePair<string, double>(achievementID, progress));
			if (callback != null)
				callback(localUser.authenticated);
		}

		public static Leaderboard CreateLeaderboard()
		{
			return new Leaderboard();
		}

		internal static void ResetState()
		{
			localUser = new LocalUser();
			TestPlayerName = null;
			ReportedScores.Clear();
			ReportedProgress.Clear();
		}
	}
}
