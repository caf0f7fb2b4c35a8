// Stand-in for the Amazon GameCircle plug-in: Init makes the service ready, submitted scores are kept
// (the best of each leaderboard) and reported as submitted, and the overlay prints them.
using System;
using System.Collections.Generic;

public static class AGSClient
{
	static bool ready;

	public static event Action ServiceReadyEvent;
	public static event Action<string> ServiceNotReadyEvent;

	public static void Init(bool enableLogging, bool enableGameCircle, bool enableWhisperSync)
	{
		ready = true;
		ServiceReadyEvent?.Invoke();
	}

	public static bool IsServiceReady() { return ready; }
}

public static class AGSLeaderboardsClient
{
	static readonly Dictionary<string, long> scores = new Dictionary<string, long>();

	public static event Action<string> SubmitScoreSucceededEvent;
	public static event Action<string, string> SubmitScoreFailedEvent;

	public static void SubmitScore(string leaderboardId, long score, int context)
	{
		if (!AGSClient.IsServiceReady())
		{
			SubmitScoreFailedEvent?.Invoke(leaderboardId, "service not ready");
			return;
		}
		scores[leaderboardId] = Math.Max(score, scores.TryGetValue(leaderboardId, out long best) ? best : long.MinValue);
		SubmitScoreSucceededEvent?.Invoke(leaderboardId);
	}

	public static void ShowLeaderboardsOverlay()
	{
		Console.WriteLine("GameCircle leaderboards:");
		foreach (KeyValuePair<string, long> board in scores)
			Console.WriteLine("  " + board.Key + ": " + board.Value);
	}
}
