/// <summary>
/// PlayerPrefs key names of the game scripts, beside the ones CoreData already holds, and the
/// level-up messages. A key shared with CoreData is the same string under both names.
/// </summary>
public class SharedData : CoreData {
	public static string gameScore = "gameScore";
	public static string bestScore = "bestScore";
	public static string showTutorial = "showTutorial";
	public static string showArcadeTutorial = "showArcadeTutorial";
	public static string rewardLife = "rewardLife";
	public static string rewardScore = "rewardScore";
	public static string facebookShareSuccessful = "facebookShareSuccessful";
	public static string awardedSuccessfulFacebookShare = "awardedSuccessfulFacebookShare";
	public static string bestScoreToBeAddedAfterShare = "bestScoreToBeAddedAfterShare";
	public static string facebookAndRateUsCounter = "facebookAndRateUsCounter";
	public static string rateUsPressed = "rateUsPressed";
	public static string interstitialAdsCounter = "interstitialAdsCounter";

	public static string[] levelUpTexts = { "LEVEL UP!", "FASTER!", "SWEET!", "KEEP TAPPING!" };
}
