/*
 * Covers what follows a game over, the ad and store flags, cloud save and the Amazon build.
 * Results are steered through static switches on UnityAds, AdMob and Store and through PlayerPrefs
 * counters set before the menu loads. OverChild reaches the game-over panel's children by name for
 * the revival and share checks.
 */
using Ads;
using Billing;
using System.Linq;
using UnityEngine;
using Xunit;

public class RevivalAdsAndServicesTests : GameTest
{
	GameObject OverChild(string name) { return scene.menu.gameOverPanel.transform.FindChild(name).gameObject; }

	[Fact]
	public void WhatSaveToCloudStoresLoadsBack()
	{
		PlayerPrefs.SetInt(CoreData.userID, 5);
		SynciCloudData sync = new GameObject("SynciCloudData").AddComponent<SynciCloudData>();
		sync.SaveToCloud();
		// Takes the last logged line starting with UserDataForCloud: and strips that prefix and
		// any trailing carriage return, leaving the saved string.
		string saved = output.ToString().Split('\n').Last(l => l.StartsWith("UserDataForCloud: ")).Substring("UserDataForCloud: ".Length).TrimEnd('\r');
		// User id 5 is saved as 5 followed by a comma, and loading that string back logs the same
		// user data.
		Assert.Equal("5,", saved);
		sync.LoadFromCloud(new iCloudData { stringValue = saved });
		Assert.Contains("UserData: 5,", output.ToString());
	}

	[Fact]
	public void AWatchedVideoRevivesTheRoundOnceWithItsScore()
	{
		WaitForMenu();
		StartRound();
		KeepTapping(2);
		int score = PlayerPrefs.GetInt(SharedData.gameScore);
		MissUntilGameOver();
		// The first game over offers a revival and keeps the share panel hidden; two seconds in,
		// its timer reads 8.
		Assert.True(OverChild("5.Resume-Button").activeSelf);
		Assert.False(OverChild("12.ShareAndAdsBackground-Image").activeSelf);
		Wait(2);
		Assert.Equal("8", Text("Timer-Text"));
		// A watched video revives the round: READY shows within 1.2 s and play resumes at the old
		// score.
		Press("5.Resume-Button");
		Wait(1.2f);
		Assert.False(Panel("gameOverPanel").activeSelf);
		Assert.Equal("READY", Text("2.GameStart-Text"));
		Wait(5);
		Assert.NotEmpty(Candies());
		Assert.Equal(score.ToString(), Text("1.ScoreCount-Text"));
		// The next game over in that round offers no revival, only the share panel.
		MissUntilGameOver();
		Assert.False(OverChild("5.Resume-Button").activeSelf);
		Assert.True(OverChild("12.ShareAndAdsBackground-Image").activeSelf);
	}

	[Fact]
	public void WhenTheCountdownRunsOutOrTheVideoIsSkippedTheSharePanelTakesItsPlace()
	{
		WaitForMenu();
		StartRound();
		MissUntilGameOver();
		// After 11 s the revival countdown is gone and the share panel shows.
		Wait(11);
		Assert.False(OverChild("11.RevivalTimerAndDescription-Button").activeSelf);
		Assert.True(OverChild("12.ShareAndAdsBackground-Image").activeSelf);
		Press("2.GameOverRetry-Button");
		Wait(7.5f);
		MissUntilGameOver();
		// With videoWatched false the video counts as skipped, so Resume gives the share panel at
		// once.
		UnityAds.videoWatched = false;
		Press("5.Resume-Button");
		Wait(0.1f);
		Assert.False(OverChild("5.Resume-Button").activeSelf);
		Assert.True(OverChild("12.ShareAndAdsBackground-Image").activeSelf);
		Press("1.GameOverBack-Button");
		Wait(3);
		Assert.True(Panel("mainMenuPanel").activeSelf);
	}

	[Fact]
	public void BannersShowInRoundsAndEveryFourthGameOverWithoutRevivalShowsAnInterstitial()
	{
		// With no video ready no revival is offered; only the fourth game over shows an
		// interstitial, after which interstitialAdsCounter is back at 0.
		UnityAds.videoReady = false;
		WaitForMenu();
		int shown = AdMob.interstitialsShown;
		StartRound();
		Assert.True(AdMob.bannerShowing);
		for (int round = 1; round <= 4; round++)
		{
			MissUntilGameOver();
			Assert.Equal(round == 4 ? shown + 1 : shown, AdMob.interstitialsShown);
			Press(round == 4 ? "1.GameOverBack-Button" : "2.GameOverRetry-Button");
			Wait(7.5f);
		}
		// The banner shows through the rounds and is hidden once Back reaches the menu.
		Assert.False(AdMob.bannerShowing);
		Assert.Equal(0, PlayerPrefs.GetInt(SharedData.interstitialAdsCounter));
	}

	[Fact]
	public void NoAdsAndRestoreLeaveTheAdsUntilTheStoreAnswersPaid()
	{
		// A counter of 3 makes the next game over the fourth, so only removeAds keeps the
		// interstitial away.
		PlayerPrefs.SetInt(SharedData.interstitialAdsCounter, 3);
		UnityAds.videoReady = false;
		WaitForMenu();
		Press("7.NoAds-Button");
		Press("8.Restore-Button");
		// Until Store.paid is set, purchase and restore fail and removeAds stays 0.
		Assert.Equal(0, PlayerPrefs.GetInt(SharedData.removeAds));
		Assert.Contains("Store: purchase of remove_ads failed", output.ToString());

		Store.paid = true;
		Press("7.NoAds-Button");
		Assert.Equal(1, PlayerPrefs.GetInt(SharedData.removeAds));
		int shown = AdMob.interstitialsShown;
		StartRound();
		Assert.False(AdMob.bannerShowing);
		MissUntilGameOver();
		Assert.Equal(shown, AdMob.interstitialsShown);

		// After wiping PlayerPrefs and restarting, Restore gets removeAds back from the store.
		PlayerPrefs.DeleteAll();
		scene = new Scene(false);
		WaitForMenu();
		Press("8.Restore-Button");
		Assert.Equal(1, PlayerPrefs.GetInt(SharedData.removeAds));
	}

	[Fact]
	public void AFacebookShareAddsTheBestScoreOfThatTimeToTheNextRoundOnce()
	{
		PlayerPrefs.SetInt(SharedData.bestScore, 30);
		UnityAds.videoReady = false;
		WaitForMenu();
		StartRound();
		MissUntilGameOver();
		Press("1.Share-Button");
		Assert.Equal(30, PlayerPrefs.GetInt(SharedData.bestScoreToBeAddedAfterShare));
		// The share stored 30; raising the best to 40 afterwards must not change what the next
		// round starts from.
		PlayerPrefs.SetInt(SharedData.bestScore, 40);
		Press("2.GameOverRetry-Button");
		Wait(7.5f);
		Assert.Equal("30", Text("1.ScoreCount-Text"));
		MissUntilGameOver();
		Press("2.GameOverRetry-Button");
		// The round after that starts at 0, so the bonus applies once.
		Wait(7.5f);
		Assert.Equal("0", Text("1.ScoreCount-Text"));
	}

	[Fact]
	public void TheAmazonBuildPostsToGameCircleAndRatesOnAmazon()
	{
		PlayerPrefs.SetInt(SharedData.facebookAndRateUsCounter, 5);
		// Scene(true) starts the Amazon build, where scores post to GameCircle and rate-us opens
		// the Amazon store page.
		scene = new Scene(true);
		WaitForMenu();
		Assert.True(AGSClient.IsServiceReady());
		GameObject.FindGameObjectWithTag("LeaderboardManager").GetComponent<LeaderboardManager>().PostLeaderBoardScore(11, 1);
		Assert.Contains("Amazon score posted successfully!", output.ToString());
		Press("3.Leaderboard-Button");
		Assert.Contains("amazon_high_scores: 11", output.ToString());
		Press("1.RateUs-Button");
		Assert.Contains("OpenURL: https://www.amazon.com/gp/mas/dl/android?p=com.example.candies", output.ToString());
	}
}
