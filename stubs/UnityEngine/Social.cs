// Stand-in for the Unity engine's Social API and its local platform: sign-in succeeds for a local
// player, reported scores are kept per leaderboard (the best one), and nothing leaves the machine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Social
	{
		public static SocialPlatforms.Local Active = new SocialPlatforms.Local();

		public static SocialPlatforms.LocalUser localUser { get { return Active.localUser; } }

		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }

		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public class LocalUser
	{
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			callback(true);
		}
	}

	public class Local
	{
		public readonly LocalUser localUser = new LocalUser();
		protected readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		protected readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

		/// <summary>Keeps the best score of each leaderboard.</summary>
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			scores[board] = Math.Max(score, scores.TryGetValue(board, out long best) ? best : long.MinValue);
			callback(localUser.authenticated);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			achievements[achievementID] = progress;
			callback(localUser.authenticated);
		}

		public void ShowAchievementsUI()
		{
			foreach (KeyValuePair<string, double> achievement in achievements)
				Console.WriteLine("Achievement " + achievement.Key + ": " + achievement.Value);
		}

		public long BestScore(string board) { return scores.TryGetValue(board, out long best) ? best : 0; }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	/// <summary>The iOS platform; this Android build never activates it.</summary>
	public class GameCenterPlatform : Local { }
}
