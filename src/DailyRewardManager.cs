/*
 * Fetches the player's configuration from a server and saves the returned user ID, plus an ad
 * network value, in PlayerPrefs. When the server reports the daily bonus as active, it shows the
 * reward popup. OnEnable loads the saved values, so requests use the last stored user ID, or 0 if
 * none was saved. UpdateStatusOnServer marks the bonus inactive and posts that state as JSON to
 * the status URL, and the reply is only logged.
 */
using UnityEngine;
using System.Collections;
using System; 
using System.Text;
using System.Collections.Generic;
using SimpleJSON;

public class DailyRewardManager : MonoBehaviour {
	private int userID;
	private bool showDailyBonusPopup;
	private GameObject soundManager;
	private int adNetwork;

	public string configURL;
	public string dailyRewardStatusURL;          // UpdateDailyRewardStatus URL
	public GameObject DailyRewardUI;

	private void OnEnable () {
		soundManager = GameObject.FindGameObjectWithTag ("SoundManager");
		userID = PlayerPrefs.GetInt(CoreData.userID, 0);
		adNetwork = PlayerPrefs.GetInt (CoreData.defaultAdNetwork, 0);
	}
	
	private IEnumerator GetGameConfigurations () {
		// The user ID is appended as plain digits, so user 42 requests configURL followed by "42".
		string gameConfigURL = configURL + userID.ToString ();
		WWW gameConfigRequest = new WWW (gameConfigURL);
		yield return gameConfigRequest;
		
		if (gameConfigRequest.error == null) {
			string requestData = gameConfigRequest.text;
			Debug.Log ("*** GameConfigRequest Data: ***" + requestData);

			// A response containing "null" anywhere is skipped entirely, so nothing is saved and
			// no popup is shown.
			if(!requestData.Contains ("null")) {
				var gameConfigData = JSON.Parse (requestData);
				// int.Parse and bool.Parse throw on malformed field text, which ends the coroutine
				// before anything is saved.
				int currentUserId = int.Parse(gameConfigData ["user"]["id"].Value);
				bool isDailyBonusActive = bool.Parse(gameConfigData ["user"]["is_daily_bonus_active"].Value);
				
				userID = currentUserId;
				showDailyBonusPopup = isDailyBonusActive;
				// Any accepted configuration sets the ad network to 1, whatever the response
				// holds.
				adNetwork = 1;
				
				PlayerPrefs.SetInt(CoreData.userID, userID);
				PlayerPrefs.SetInt(CoreData.defaultAdNetwork, adNetwork);

				ShowDailyBonusPopup(showDailyBonusPopup);
			}
		} else {
			Debug.Log ("*** GameConfig Not Fetched ***");
		}
	}

	private void ShowDailyBonusPopup (bool show) {
		if (show) {
			soundManager.SendMessage ("PlayEffect", SoundManager.EffectSoundType.REWARDPoPUP);
			DailyRewardUI.SetActive (true);
		}
	}
	
	public void UpdateStatusOnServer () {
		soundManager.SendMessage ("PlayEffect", SoundManager.EffectSoundType.SUCCESS);
		showDailyBonusPopup = false;

		// Always sends false. User 42 gives {"id":42,"is_daily_bonus_active":false}.
		string postData = composeGotRewardPostData (userID, showDailyBonusPopup);

		Debug.Log ("--> PostData:\t" + postData);
		StartCoroutine (UpdateDailyRewardStatus(postData));
	}
	
	private string composeGotRewardPostData (int id, bool gotDailyReward) {
		string userField = "\"id\":" + id.ToString ();
		// ToLower turns "False" into "false", because JSON only accepts lower-case literals.
		string statusForGotReward = "\"is_daily_bonus_active\":" + gotDailyReward.ToString ().ToLower ();
		return "{" + userField + "," + statusForGotReward + "}";
	}
	
	private IEnumerator UpdateDailyRewardStatus (string postData) {
		Dictionary<string, string> header = new Dictionary<string, string>();
		header["Content-Type"] = "application/json";
		UTF8Encoding encoding = new UTF8Encoding ();
		
		// Passing a body makes WWW send a POST with the JSON content type.
		WWW www = new WWW (dailyRewardStatusURL, encoding.GetBytes(postData), header);
		
		yield return www;
		
		if(www.error == null) {
			Debug.Log(www.text);
			CallbackRewardGet (www.text);
		} else {
			Debug.Log(www.error);
		}
	}

	public void CallbackRewardGet (string response) {
		Debug.Log ("-> Update Bet Status: " + response);
	}
}
