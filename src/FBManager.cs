using UnityEngine;
using Facebook;

/// <summary>
/// Shares the game on Facebook. A successful share saves the best score of that moment, which
/// GameManager.StartGame adds to the next round once.
/// </summary>
public class FBManager : MonoBehaviour {

	public string shareURL = string.Empty;

	public void ShareFacebook() {
		FB.ShareLink (shareURL, ShareFinished);
	}

	private void ShareFinished(bool success) {
		if (success) {
			PlayerPrefs.SetInt (SharedData.facebookShareSuccessful, 1);
			PlayerPrefs.SetInt (SharedData.bestScoreToBeAddedAfterShare, PlayerPrefs.GetInt (SharedData.bestScore, 0));
		}
	}
}
