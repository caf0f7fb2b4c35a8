/*
 * Holds compile-time string constants naming one leaderboard and five achievements, so callers
 * refer to these identifiers by field name instead of repeating literal strings.
 */
using UnityEngine;

#pragma warning disable

public static class GPGSIds
{
	public const string achievement_achievement_5 = "YOUR_ACHIEVEMENT_5_ID";
	public const string leaderboard_high_scores = "YOUR_LEADERBOARD_HIGH_SCORES_ID";
	public const string achievement_achievement_1 = "YOUR_ACHIEVEMENT_1_ID";
	public const string achievement_achievement_2 = "YOUR_ACHIEVEMENT_2_ID";
	public const string achievement_achievement_3 = "YOUR_ACHIEVEMENT_3_ID";
	public const string achievement_achievement_4 = "YOUR_ACHIEVEMENT_4_ID";
}
