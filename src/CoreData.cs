/// <summary>
/// Holds string key names; DailyRewardManager uses userID and defaultAdNetwork as PlayerPrefs keys.
/// </summary>
public class CoreData {
	public static string soundMute = "soundMute"; 
	public static string sharedOnFb = "sharedOnFb";
	public static string removeAds = "removeAds";
	public static string userID = "userID";
	public static string showICloudSetupPopup = "showICloudSetupPopup";
	public static string defaultAdNetwork = "defaultAdNetwork";
}
