/*
 * Checks the daily gift popup shown from the main menu against the fake server: the first start's
 * user id, the animated light behind the box, the tier a tapped box draws and what each tier
 * carries into the next round. NextGiftTier steers the draw by seeding Random before the box is
 * pressed. The last test stops the server to show the menu still opens with nothing stored.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DailyGiftTests : GameTest
{
	/// <summary>Seeds Random so that the gift box's next draw of its six tiers gives this one.</summary>
	static void NextGiftTier(int tier)
	{
		// Tries seeds 0 to 999 with a fresh System.Random and keeps the first whose draw in [0, 6)
		// equals tier, and First throws if none does; the tier comes out only if the gift box's
		// draw after InitState follows that same sequence.
		int seed = Enumerable.Range(0, 1000).First(s => new System.Random(s).Next(0, 6) == tier);
		UnityEngine.Random.InitState(seed);
	}

	[Fact]
	public void FirstStartGetsAUserIdAndTheGiftPopupWhichStaysShutAfterTheClaim()
	{
		WaitForMenu();
		// The first start takes user id 1 from the server and opens the popup with its sound.
		Assert.Equal(1, PlayerPrefs.GetInt(SharedData.userID));
		Assert.True(scene.menu.RewardUI.activeSelf);
		Assert.Contains("Sound: rewardpopup", output.ToString());
		// The light behind the box moves on a frame each 0.15 s, and from the last back to the first.
		Image light = Find("LightShine-Image").GetComponent<Image>();
		for (int i = 0; i < 3; i++)
		{
			// The frame number is the sprite name after its prefix, so lightShine2 must become
			// lightShine3, and lightShine3 wraps to lightShine1 by frame % 3 + 1.
			int frame = int.Parse(light.sprite.name.Substring("lightShine".Length));
			Wait(0.15f);
			Assert.Equal("lightShine" + (frame % 3 + 1), light.sprite.name);
		}
		Press("GiftBox");
		Wait(1.3f);
		Assert.False(scene.menu.RewardUI.activeSelf);
		// Once the popup is shut, the light must keep its last sprite.
		Sprite shut = light.sprite;
		Wait(0.7f);
		Assert.Same(shut, light.sprite);
		// A new Scene(false) starts the game again over the same PlayerPrefs, so the stored id and
		// the claimed gift must still hold.
		scene = new Scene(false);
		WaitForMenu();
		Assert.Equal(1, PlayerPrefs.GetInt(SharedData.userID));
		Assert.False(scene.menu.RewardUI.activeSelf);
	}

	[Fact]
	public void ALightShineWithNoFramesLeavesItsImageAlone()
	{
		GameObject light = scene.menu.RewardUI.transform.FindChild("LightShine-Image").gameObject;
		// Frames are emptied before the menu runs, so the animation has nothing to show: the
		// sprite stays null while the light stays active.
		light.GetComponent<LightShineANimationScript>().frames = new Sprite[0];
		WaitForMenu();
		Assert.True(light.activeInHierarchy);
		Assert.Null(light.GetComponent<Image>().sprite);
	}

	[Fact]
	public void DailyRewardManagerFindsTheSoundManagerAndClaimsTheBonus()
	{
		WaitForMenu();
		DailyRewardManager daily = new GameObject("DailyRewardManager").AddComponent<DailyRewardManager>();
		daily.dailyRewardStatusURL = "https://games-api.example/api/games/update_candy_rain_user_daily_bonus_status";
		// The status URL is set by hand before the call; the server then clears user 1's bonus and
		// the success sound plays.
		daily.UpdateStatusOnServer();
		Wait(0.5f);
		Assert.Contains("Sound: success", output.ToString());
		Assert.False(server.IsDailyBonusActive(1));
	}

	[Fact]
	public void TappingTheGiftStoresARandomScoreShowsItsIconInTheRoundAndClaimsIt()
	{
		WaitForMenu();
		NextGiftTier(2);
		Press("GiftBox");
		Wait(0.5f);
		int reward = PlayerPrefs.GetInt(SharedData.rewardScore);
		// Tier 2 stores a random score from 10 to 50 and no life.
		Assert.InRange(reward, 10, 50);
		Assert.Equal(0, PlayerPrefs.GetInt(SharedData.rewardLife));
		Assert.Equal("Start from " + reward, Text("RewardText"));
		Assert.False(server.IsDailyBonusActive(1));
		Wait(1);
		StartRound();
		// The score reward shows its own icon in the round, which starts from that score.
		Assert.True(scene.game.dailyRewardImage.activeInHierarchy);
		Assert.Equal("rewardRandomScore", scene.game.dailyRewardImage.GetComponent<Image>().sprite.name);
		Assert.Equal(reward.ToString(), Text("1.ScoreCount-Text"));
	}

	[Fact]
	public void AnExtraLifeAbsorbsOneMissThenTheNextMissEndsTheRound()
	{
		WaitForMenu();
		// Tier 0 stores one extra life at once, before any wait.
		NextGiftTier(0);
		Press("GiftBox");
		Assert.Equal(1, PlayerPrefs.GetInt(SharedData.rewardLife));
		Wait(1.5f);
		StartRound();
		// Polls every 0.05 s until some candy's vertical speed is zero; 0.9 s later every candy is
		// gone and the reward icon is hidden.
		while (!Candies().Any(c => c.GetComponent<Rigidbody2D>().velocity.y == 0))
			Wait(0.05f);
		Wait(0.9f);
		Assert.Empty(Candies());
		Assert.False(scene.game.dailyRewardImage.activeSelf);
		// Two seconds on the life is spent, candies spawn again and the round goes on until the
		// misses below end it.
		Wait(2);
		Assert.Equal(0, PlayerPrefs.GetInt(SharedData.rewardLife));
		Assert.NotEmpty(Candies());
		Assert.False(Panel("gameOverPanel").activeSelf);
		MissUntilGameOver();
	}

	[Fact]
	public void TheBestScoreRewardIsTheNextRoundsStartingScoreOnce()
	{
		PlayerPrefs.SetInt(SharedData.bestScore, 25);
		WaitForMenu();
		// Tier 1 stores the saved best score, 25, as the reward.
		NextGiftTier(1);
		Press("GiftBox");
		Assert.Equal(25, PlayerPrefs.GetInt(SharedData.rewardScore));
		Wait(0.5f);
		Assert.Equal("Start from best score", Text("RewardText"));
		Wait(1);
		StartRound();
		Assert.Equal("25", Text("1.ScoreCount-Text"));
		MissUntilGameOver();
		// The retry starts at 0, so the reward counted for one round only.
		Press("2.GameOverRetry-Button");
		Wait(0.1f);
		Assert.Equal(0, PlayerPrefs.GetInt(SharedData.gameScore));
	}

	[Fact]
	public void WithTheServerDownTheMenuStillOpensAndNothingIsSaved()
	{
		// Stopping the server before the menu loads leaves the user id and the ad network unset
		// and logs that the config was not fetched.
		server.Stop();
		WaitForMenu();
		Assert.True(Panel("mainMenuPanel").activeSelf);
		Assert.False(scene.menu.RewardUI.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt(SharedData.userID));
		Assert.Equal(0, PlayerPrefs.GetInt(CoreData.defaultAdNetwork));
		Assert.Contains("GameConfig Not Fetched", output.ToString());
	}
}
