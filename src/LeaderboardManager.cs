using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

#if UNITY_ANDROID
using GooglePlayGames;
#endif

#pragma warning disable 108	


public class LeaderboardManager : MonoBehaviour
{
	#region Public Variables
	
	public bool isAmazonBuild = false;

	// Leaderboards:
	public string googlePlayGames_Achievement_1_ID = "Cfjewijawiu_QA";
	public string googlePlayGames_Leaderboard_1_ID =  "Cfjewijawiu_QA";
	public string amazon_Leaderboard_ID = string.Empty;
	public string gameCenter_Achievement_1_ID = string.Empty;
	public string gameCenter_Leaderboard_1_ID =  string.Empty;
	#endregion

	void Start()
	{
		if (isAmazonBuild)
		{
			if (!IsAmazonSDKReady()) 
			{
				InitGameCircle();
			}
		}
		else
		{
			#if UNITY_ANDROID
			PlayGamesPlatform.Activate();
			#endif
		}
		LoginUser();
	}

	#region Amazon Game Circle

	private void InitGameCircle()
	{
		AGSClient.ServiceReadyEvent -= serviceReadyHandler;
		AGSClient.ServiceReadyEvent += serviceReadyHandler;
		AGSClient.ServiceNotReadyEvent -= serviceNotReadyHandler;
		AGSClient.ServiceNotReadyEvent += serviceNotReadyHandler;

		bool enableLogging = true;
		bool enableGameCircle = true;
		bool enableWhisperSync = true;

		AGSClient.Init(enableLogging, enableGameCircle, enableWhisperSync);
	}

	void serviceNotReadyHandler(string error)
	{
		Debug.Log("Amazon Service is not ready. " + error);
	}

	void serviceReadyHandler()
	{
		Debug.Log("Amazon Service is ready");
	}
	#endregion

	private void LoginUser()
	{
		Social.localUser.Authenticate(success => {
			if (success) {
				Debug.Log("LeaderboardManager: User logged in succesfully");
			} else {
				Debug.Log("LeaderboardManager: User log in failed");
			}
		});
	}


	void GetPlayerStats()
	{
		if (Social.localUser.authenticated)
		{
			Debug.Log("LeaderboardManager: Player stats not working in Android. Commented out.");
		}
	}

	private void CheckAchievements(float progressValue)
	{
		if (Social.localUser.authenticated)
		{
			Social.ReportProgress (googlePlayGames_Achievement_1_ID, progressValue, (bool success) => {
				if (success) {
					Debug.Log("LeaderboardManager: Google Play Games Check achievements successful");
				} else {
					Debug.Log("LeaderboardManager: Google Play Games Check achievements failure");
				}
			});
		}

	}

	private void IncrementAchievements(int incrementValue)
	{
		if (Social.localUser.authenticated)
		{
			#if UNITY_ANDROID
			PlayGamesPlatform.Instance.IncrementAchievement(
				googlePlayGames_Achievement_1_ID, incrementValue, (bool success) => {
					if (success) {
						Debug.Log("LeaderboardManager: Google Play Games Increment achievements successful");
					} else {
						Debug.Log("LeaderboardManager: Google Play Games Increment achievements failure");
					}
				});
			#endif
		}
	}




	#region Amazon GameCircle.

	void submitScoreSucceeded(string leaderboardId)
	{
		Debug.Log("Amazon score posted successfully!");
	}

	void submitScoreFailed(string leaderboardId, string error)
	{
		Debug.Log("Failed to post Amazon leaderboard score. " + error);
		InitGameCircle();
	}

	private bool IsAmazonSDKReady()
	{
		return AGSClient.IsServiceReady();
	}
	#endregion


	public void PostLeaderBoardScore(int score, int leaderboardType)
	{
		if (Social.localUser.authenticated)
		{
			if (isAmazonBuild) {
				if (IsAmazonSDKReady ()) {
					AGSLeaderboardsClient.SubmitScoreSucceededEvent -= submitScoreSucceeded;
					AGSLeaderboardsClient.SubmitScoreSucceededEvent += submitScoreSucceeded;

					AGSLeaderboardsClient.SubmitScoreFailedEvent -= submitScoreFailed;
					AGSLeaderboardsClient.SubmitScoreFailedEvent += submitScoreFailed;

					AGSLeaderboardsClient.SubmitScore (amazon_Leaderboard_ID, score, 0);
				} else {
					Debug.Log ("Posting Amazon Leaderboard Error! Service not ready, trying again!");
					InitGameCircle ();
				}
			} else {
				if (leaderboardType == 1) {
					Social.ReportScore (score, googlePlayGames_Leaderboard_1_ID, (bool success) => {
						if (success) {
							Debug.Log ("LeaderboardManager: Google Play Games post leaderboard score successful");
						} else {
							Debug.Log ("LeaderboardManager: Google Play Games post leaderboard score failure");
						}
					});
				} 
			}
		}
	}

	private void ShowAchivements()
	{
		if (Social.localUser.authenticated)
		{
			Debug.Log("LeaderboardManager: Achievement show successful.");
			Social.ShowAchievementsUI();
		}
		else
		{
			Debug.Log("LeaderboardManager: Achievement show failure. User not authenticated");
		}
	}

	public void ShowLeaderboard()
	{
		if (Social.localUser.authenticated)
		{
			Debug.Log("LeaderboardManager: Leaderboard show successful.");
			ShowLeaderboard(googlePlayGames_Leaderboard_1_ID);
		}
		else
		{
			Debug.Log("LeaderboardManager: Leaderboard show failure. User not authenticated");
		}
	}

	private void ShowLeaderboard(string leaderboardID)
	{
		if (Social.localUser.authenticated)
		{
			if (isAmazonBuild) {
				if (IsAmazonSDKReady ()) {
					AGSLeaderboardsClient.ShowLeaderboardsOverlay ();
				} else {
					InitGameCircle ();
				}
			} else {
				Debug.Log("LeaderboardManager: Leaderboard with ID: " + leaderboardID + "show successful.");

				#if UNITY_ANDROID
				PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardID);
				#endif

			}
		}
		else
		{
			Debug.Log("LeaderboardManager: Leaderboard with ID: " + leaderboardID + "show failure. User not authenticated");
		}
	}

}
