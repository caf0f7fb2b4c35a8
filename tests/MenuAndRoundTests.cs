/*
 * Walks the main menu and the classic round through the shared fixture, with PlayerPrefs set
 * before start-up where a test needs a saved state. MenuAndRoundTests cover the splash, the music
 * and its saved mute, the first-play and menu tutorials, the leaderboard and links, and the
 * rate-us and Facebook prompts. ClassicRoundTests follow a round from its countdown through
 * scoring, pause, the characters, game over and retry. The asserts after each Wait depend on its
 * length falling between the game's own steps, so changing a delay in the game can shift them.
 */
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuAndRoundTests : GameTest
{
	[Fact]
	public void StartUpShowsSplashThenTheMenuWithScoresMusicAndSavedMute()
	{
		// Saved before the scene runs, so the menu must show 12 and 4 and start muted.
		PlayerPrefs.SetInt(SharedData.bestScore, 12);
		PlayerPrefs.SetInt(SharedData.gameScore, 4);
		PlayerPrefs.SetInt(SharedData.soundMute, 1);
		Wait(2);
		Assert.True(scene.menu.splashScreen.activeSelf);
		// At 2 s the splash is still up and the logo has moved past its first frame.
		Assert.NotEqual(scene.menu.logoFrames[0], scene.menu.logoImage.sprite);
		Wait(3.5f);
		Assert.False(scene.menu.splashScreen.activeSelf);
		Assert.True(scene.menu.CorePackage.activeSelf);
		// The second character's position is taken at the menu; 4 s later it must have moved
		// lower.
		Vector3 idle = scene.characters[1].transform.position;
		Wait(3);
		Assert.True(Panel("mainMenuPanel").activeSelf);
		Assert.Equal("12", Text("10.BestScoreCount-Text"));
		Assert.Equal("4", Text("12.LastRoundScoreCount-Text"));
		AudioSource audio = scene.sound.GetComponent<AudioSource>();
		Assert.Equal("mainMenu", audio.clip.name);
		Assert.True(audio.isPlaying);
		// The menu music plays, but at volume 0 because soundMute was 1.
		Assert.Equal(0, audio.volume);
		Assert.Equal(scene.sound.soundImageMute, scene.sound.soundButton.GetComponent<Image>().sprite);
		// Start-up signs in and makes Play Games the active social platform.
		Assert.True(Social.localUser.authenticated);
		Assert.Same(PlayGamesPlatform.Instance, Social.Active);
		Wait(4);
		Assert.True(scene.characters[1].transform.position.y < idle.y);
	}

	[Fact]
	public void FirstPlayHoldsOneCandyUntilItIsTapped()
	{
		WaitForMenu();
		Press("1.Play-Button");
		// Seven seconds into the first play exactly one candy, Candy9, is held still while the
		// hand and the tutorial text are shown.
		Wait(7);
		GameObject candy = Assert.Single(Candies());
		Assert.Equal("Candy9(Clone)", candy.name);
		Assert.Equal(0, candy.GetComponent<Rigidbody2D>().velocity.y);
		Assert.True(scene.menu.tutorialText.activeSelf);
		Assert.NotNull(Find("Hand(Clone)"));
		Assert.True(scene.Tap("Candy"));
		Assert.Equal("1", Text("1.ScoreCount-Text"));
		Assert.False(scene.menu.tutorialText.activeSelf);
		// The first tap scores 1, hides the text and stores showTutorial as 1, which later rounds
		// read to skip this hold.
		Assert.Equal(1, PlayerPrefs.GetInt(SharedData.showTutorial));
		Wait(3);
		// Three seconds later the hand is gone and normal spawning has begun.
		Assert.Null(Find("Hand(Clone)"));
		Assert.NotEmpty(Candies());
	}

	[Fact]
	public void MusicButtonMutesAndUnmutesAndTheChoiceHoldsAtTheNextStart()
	{
		WaitForMenu();
		AudioSource audio = scene.sound.GetComponent<AudioSource>();
		Press("5.Music-Button");
		// Muting acts at once, on both the volume and the button sprite.
		Assert.Equal(0, audio.volume);
		Assert.Equal(scene.sound.soundImageMute, scene.sound.soundButton.GetComponent<Image>().sprite);
		// Restarting over the same PlayerPrefs must read the mute back.
		scene = new Scene(false);
		WaitForMenu();
		audio = scene.sound.GetComponent<AudioSource>();
		Assert.Equal(0, audio.volume);
		Assert.Equal(scene.sound.soundImageMute, scene.sound.soundButton.GetComponent<Image>().sprite);
		Press("5.Music-Button");
		// Unmuting restores volume 1 and stores soundMute as 0.
		Assert.Equal(1, audio.volume);
		Assert.Equal(scene.sound.soundImageNormal, scene.sound.soundButton.GetComponent<Image>().sprite);
		Assert.Equal(0, PlayerPrefs.GetInt(SharedData.soundMute));
	}

	[Fact]
	public void MenuTutorialPlaysBothPartsAndBackReturnsToTheMenu()
	{
		WaitForMenu();
		Press("6.Tutorial-Button");
		// 3.1 s after the tutorial button the menu panel is hidden and part 1 shows, with the
		// hand's x at 15 to one decimal place.
		Wait(3.1f);
		Assert.False(Panel("mainMenuPanel").activeSelf);
		Assert.Equal("TUTORIAL(1/2)", Text("3.Header-Text"));
		Assert.Equal(15, Find("5.Hand-Image").transform.position.x, 1);
		// 10.4 s further on, part 2 shows its own header, text and popup sprite.
		Wait(10.4f);
		Assert.Equal("TUTORIAL(2/2)", Text("3.Header-Text"));
		Assert.Equal("or they will break", Text("6.Description-Text"));
		Assert.Equal(scene.menu.tutorialPart2Sprite, Find("2.Popup-Image").GetComponent<Image>().sprite);
		Press("0.TutorialBack-Button");
		// Back hides the panel within 2.5 s and resets the description and the hand, at x 60, to
		// part 1 for the next visit.
		Wait(2.5f);
		Assert.False(scene.menu.tutorialPanel.activeSelf);
		Transform panel = scene.menu.tutorialPanel.transform;
		Assert.Equal("tap to break", panel.FindChild("6.Description-Text").GetComponent<Text>().text);
		Assert.Equal(60, panel.FindChild("5.Hand-Image").position.x, 1);
		Assert.True(Panel("mainMenuPanel").activeSelf);
	}

	[Fact]
	public void TutorialBackInItsFirstPartLeavesTheHandAndTextsAtTheFirstPart()
	{
		WaitForMenu();
		Press("6.Tutorial-Button");
		Wait(3.1f);
		Press("0.TutorialBack-Button");
		Wait(2.5f);
		Transform panel = scene.menu.tutorialPanel.transform;
		// Leaving during part 1 sets the hand's rotation to 0, and 10 s later the hidden panel is
		// still on part 1 with the hand at x 60, so the tutorial does not go on while hidden.
		Assert.False(scene.menu.tutorialPanel.activeSelf);
		Assert.Equal(0, panel.FindChild("5.Hand-Image").eulerAngles.z);
		Wait(10);
		Assert.Equal("TUTORIAL(1/2)", panel.FindChild("3.Header-Text").GetComponent<Text>().text);
		Assert.Equal(scene.menu.tutorialPart1Sprite, panel.FindChild("2.Popup-Image").GetComponent<Image>().sprite);
		Assert.Equal(60, panel.FindChild("5.Hand-Image").position.x, 1);
	}

	[Fact]
	public void LeaderboardShowsThePostedBestAndMoreGamesOpensItsLink()
	{
		WaitForMenu();
		// Posts 9 through the tagged LeaderboardManager before opening the leaderboard, which then
		// logs best 9.
		GameObject.FindGameObjectWithTag("LeaderboardManager").GetComponent<LeaderboardManager>().PostLeaderBoardScore(9, 1);
		Press("3.Leaderboard-Button");
		Assert.Contains("Google Play Games leaderboard high_scores: best 9", output.ToString());
		Press("4.MoreGames-Button");
		Assert.Contains("OpenURL: https://example.com/more-games", output.ToString());
	}

	[Fact]
	public void EveryFifthCountedGameOverOffersRateUsOnceThenFacebook()
	{
		// A counter of 4 makes this round's game over the fifth counted one, as the stored 5
		// confirms.
		PlayerPrefs.SetInt(SharedData.facebookAndRateUsCounter, 4);
		Ads.UnityAds.videoReady = false;
		WaitForMenu();
		// Nothing is offered at the menu before that game over.
		Assert.False(scene.menu.rateUsPanel.activeSelf || scene.menu.facebookPanel.activeSelf);
		StartRound();
		MissUntilGameOver();
		Assert.Equal(5, PlayerPrefs.GetInt(SharedData.facebookAndRateUsCounter));
		Press("1.GameOverBack-Button");
		Wait(3);
		// Back at the menu the rate-us panel is open, and its button opens the store page.
		Assert.True(scene.menu.rateUsPanel.activeSelf);
		Press("1.RateUs-Button");
		Assert.Contains("OpenURL: market://details?id=com.example.candies", output.ToString());
		Press("2.RateUsBack-Button");
		Wait(2.1f);
		Assert.False(scene.menu.rateUsPanel.activeSelf);

		// Counter 9 makes the next game over the tenth; rate-us was already shown once, so the
		// Facebook panel opens in its place.
		PlayerPrefs.SetInt(SharedData.facebookAndRateUsCounter, 9);
		StartRound();
		MissUntilGameOver();
		Press("1.GameOverBack-Button");
		Wait(3);
		Assert.False(scene.menu.rateUsPanel.activeSelf);
		Assert.True(scene.menu.facebookPanel.activeSelf);
	}
}

/// <summary>
/// Each test opens the menu first and plays a classic round from the Play button or StartRound.
/// </summary>
public class ClassicRoundTests : GameTest
{
	[Fact]
	public void ClassicRoundCountsDownScoresTapsAndEndsWhenACandyIsCrushed()
	{
		WaitForMenu();
		// Marked as seen so the first-play tutorial does not hold the round.
		PlayerPrefs.SetInt(SharedData.showTutorial, 1);
		Press("1.Play-Button");
		// READY shows at 1.5 s, SET at 2.5 s and GO at 3.5 s after Play; 2.6 s after GO one candy
		// is falling.
		Wait(1.5f);
		Assert.Equal("READY", Text("2.GameStart-Text"));
		Wait(1);
		Assert.Equal("SET", Text("2.GameStart-Text"));
		Wait(1);
		Assert.Equal("GO", Text("2.GameStart-Text"));
		Wait(2.6f);
		Assert.Single(Candies());
		Assert.True(scene.Tap("Candy"));
		Assert.Equal("1", Text("1.ScoreCount-Text"));
		// A tap scores 1 and spawns a sprinkles effect.
		Assert.NotNull(Find("Sprinkles(Clone)"));
		float[] columns = scene.game.generators.Select(g => g.transform.position.x).ToArray();
		// The four spawn columns are symmetric about x 0: rounded to 2 places they are -2.11,
		// -0.70, 0.70 and 2.11.
		Assert.Equal(new[] { -2.11f, -0.70f, 0.70f, 2.11f }, columns.Select(x => (float)System.Math.Round(x, 2)));
		// After 9.5 s of tapping, a text from levelUpTexts shows, the score is above 5 and the
		// private spawn interval difference, read by reflection, lies between 0.8 and 0.9.
		KeepTapping(9.5f);
		Assert.Contains(Text("4.LevelUp-Text"), SharedData.levelUpTexts);
		int score = PlayerPrefs.GetInt(SharedData.gameScore);
		Assert.True(score > 5);
		float interval = (float)typeof(GameManager).GetField("difference", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(scene.game);
		Assert.InRange(interval, 0.8f, 0.9f);

		GameObject landed = null;
		// Polls every 0.1 s for up to 4 s for a candy below y -3; if none comes, landed stays null
		// and the sprite check below throws.
		for (int i = 0; i < 40 && landed == null; i++)
		{
			Wait(0.1f);
			landed = Candies().FirstOrDefault(c => c.transform.position.y < -3);
		}
		Wait(3);
		// Three seconds later that candy shows a sprite whose name ends in Broken.
		Assert.EndsWith("Broken", landed.GetComponent<SpriteRenderer>().sprite.name);
		MissUntilGameOver();
		// The crushed round's score becomes both the best and the last score and is posted to the
		// high_scores leaderboard.
		Assert.Equal(score.ToString(), Text("7.BestScoreCount-Text"));
		Assert.Equal(score.ToString(), Text("9.LastRoundScoreCount-Text"));
		Assert.Equal(score, PlayGamesPlatform.Instance.BestScore("high_scores"));
	}

	[Fact]
	public void PauseStopsTimeAndResumeRetryAndBackEachLeaveIt()
	{
		WaitForMenu();
		StartRound();
		KeepTapping(1);
		Press("3.Pause-Button");
		Wait(1);
		// A second after Pause, time is stopped, and another second later the first candy has not
		// moved.
		Assert.Equal(0, Time.timeScale);
		Assert.True(Panel("pauseMenuPanel").activeSelf);
		float y = Candies()[0].transform.position.y;
		Wait(1);
		Assert.Equal(y, Candies()[0].transform.position.y);
		Press("3.PauseResume-Button");
		// Resume hides the panel and reruns the countdown with time still stopped: SET shows at
		// 2.5 s, and by 5.2 s time runs again and the candy has fallen.
		Wait(2.5f);
		Assert.False(Panel("pauseMenuPanel").activeSelf);
		Assert.Equal("SET", Text("2.GameStart-Text"));
		Assert.Equal(0, Time.timeScale);
		Wait(2.7f);
		Assert.Equal(1, Time.timeScale);
		Assert.True(Candies()[0].transform.position.y < y);

		KeepTapping(1);
		Press("3.Pause-Button");
		Wait(1);
		Press("2.PauseRetry-Button");
		Wait(0.1f);
		// Retry resets the score to 0 at once; the board stays empty through its countdown and
		// candies come back within 4 more seconds.
		Assert.Equal("0", Text("1.ScoreCount-Text"));
		Wait(3.4f);
		Assert.Empty(Candies());
		Assert.Equal("SET", Text("2.GameStart-Text"));
		Wait(4);
		Assert.NotEmpty(Candies());

		Press("3.Pause-Button");
		Wait(1);
		// Back leaves the round for the menu within 4 s and clears every candy.
		Press("1.PauseBack-Button");
		Wait(4);
		Assert.False(Panel("gameLayerPanel").activeSelf);
		Assert.True(Panel("mainMenuPanel").activeSelf);
		Assert.Empty(Candies());
	}

	[Fact]
	public void LeavingARoundFromPauseWhileACharacterRunsStandsItBackUpright()
	{
		WaitForMenu();
		StartRound();
		GameObject runner = null;
		// Polls every 0.1 s, up to 10 s, for a character whose sprite is exclamation; 1.05 s later
		// it must be tilted.
		for (int i = 0; i < 100 && runner == null; i++)
		{
			Wait(0.1f);
			runner = scene.characters.FirstOrDefault(c => c.GetComponent<SpriteRenderer>().sprite.name == "exclamation");
		}
		Wait(1.05f);
		Assert.NotEqual(0, runner.transform.eulerAngles.z);
		Press("3.Pause-Button");
		Wait(1);
		Press("1.PauseBack-Button");
		// Leaving through pause must stand both the character and its first child upright again.
		Wait(4);
		Assert.True(Panel("mainMenuPanel").activeSelf);
		Assert.Equal(0, runner.transform.eulerAngles.z);
		Assert.Equal(0, runner.transform.GetChild(0).eulerAngles.z);
	}

	[Fact]
	public void GameOverBackShowsTheNewScoresAndRetryStartsAtZero()
	{
		WaitForMenu();
		StartRound();
		KeepTapping(3);
		int score = PlayerPrefs.GetInt(SharedData.gameScore);
		MissUntilGameOver();
		Press("2.GameOverRetry-Button");
		Wait(0.1f);
		Assert.Equal(0, PlayerPrefs.GetInt(SharedData.gameScore));
		// 7.5 s after retry the round runs with candies; ending it with no taps leaves a last
		// score of 0 while the best keeps the first round's score.
		Wait(7.5f);
		Assert.False(Panel("gameOverPanel").activeSelf);
		Assert.NotEmpty(Candies());
		MissUntilGameOver();
		Press("1.GameOverBack-Button");
		Wait(3);
		Assert.True(Panel("mainMenuPanel").activeSelf);
		Assert.Equal(score.ToString(), Text("10.BestScoreCount-Text"));
		Assert.Equal("0", Text("12.LastRoundScoreCount-Text"));
	}
}
