/*
 * Opens the store rating page. A flag picks an Amazon web link or an Android market link built
 * from the configured identifiers. Startup logs an error for each empty link setting.
 */
using UnityEngine;

#pragma warning disable 108	

public class RateUsmanager : MonoBehaviour {

	public bool isAmazonBuild = false;
	public string rateUsAndroidPackage = string.Empty, rateUsIOSID = string.Empty, rateUsAmazonURL = string.Empty;

	void Start()
	{
		if (string.IsNullOrEmpty (rateUsAndroidPackage))
		{
			Debug.LogError ("RateUsmanager: Android link is empty");
		}

		if (string.IsNullOrEmpty (rateUsIOSID))
		{
			Debug.LogError ("RateUsmanager: IOS link is empty");
		}

		if (string.IsNullOrEmpty (rateUsAmazonURL))
		{
			Debug.LogError ("RateUsmanager: Amazon link is empty");
		}
	}

	public void OpenRateUS(){
		// Start only logs empty settings and does not block them, so an empty value here opens the
		// bare URL prefix with nothing appended.
		if (isAmazonBuild) {
			Application.OpenURL ("https://www.amazon.com/gp/mas/dl/android?p=" + rateUsAmazonURL);
		} else {
			Application.OpenURL("market://details?id=" + rateUsAndroidPackage);
		}
	}
}
