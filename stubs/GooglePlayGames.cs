// Stand-in for the Google Play Games plug-in: a plain sign-in and leaderboard service on top of the
// engine's local social platform. Sign-in succeeds for a local player, the best score of each
// leaderboard is kept, and showing a leaderboard prints it.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		public static PlayGamesPlatform Instance { get; private set; }

		/// <summary>Makes this platform the one that Social answers through.</summary>
		public static void Activate()
		{
			Instance = new PlayGamesPlatform();
			Social.Active = Instance;
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			achievements[achievementID] = (achievements.TryGetValue(achievementID, out double done) ? done : 0) + steps;
			callback(localUser.authenticated);
		}

		public void ShowLeaderboardUI(string leaderboardID)
		{
			Console.WriteLine("Google Play Games leaderboard " + leaderboardID + ": best " + BestScore(leaderboardID));
		}
	}
}
