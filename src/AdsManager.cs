using UnityEngine;
using Ads;

/// <summary>
/// Banners and interstitials through AdMob, rewarded videos through Unity Ads, and the more-games
/// link. A rewarded video's result goes back to MenuManager.GameOverAdFinishedShowing.
/// </summary>
public class AdsManager : MonoBehaviour {

	public string moreGamesURL = string.Empty;

	public void ShowAdmobBanner() {
		AdMob.ShowBanner ();
	}

	public void HideAdmobBannaer() {
		AdMob.HideBanner ();
	}

	/// <summary>
	/// Returns whether an interstitial was shown.
	/// </summary>
	public bool ShowAds() {
		return AdMob.ShowInterstitial ();
	}

	public bool IsUnityAdsReady() {
		return UnityAds.IsReady ();
	}

	public void ShowUnityAds() {
		UnityAds.Show (watched => GameObject.FindGameObjectWithTag ("MenuManager").GetComponent<MenuManager> ().GameOverAdFinishedShowing (watched));
	}

	public void ShowMoreGames() {
		Application.OpenURL (moreGamesURL);
	}
}
