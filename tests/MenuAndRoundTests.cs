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
		PlayerPrefs.SetInt(SharedData.bestScore, 12);
		PlayerPrefs.SetInt(SharedData.gameScore, 4);
		PlayerPrefs.SetInt(SharedData.soundMute, 1);
		Wait(2);
		Assert.True(scene.menu.splashScreen.activeSelf);
		Assert.NotEqual(scene.menu.logoFrames[0], scene.menu.logoImage.sprite);
		Wait(3.5f);
		Assert.False(scene.menu.splashScreen.activeSelf);
		Assert.True(scene.menu.CorePackage.activeSelf);
		Vector3 idle = scene.characters[1].transform.position;
		Wait(3);
		Assert.True(Panel("mainMenuPanel").activeSelf);
		Assert.Equal("12", Text("10.BestScoreCount-Text"));
		Assert.Equal("4", Text("12.LastRoundScoreCount-Text"));
		AudioSource audio = scene.sound.GetComponent<AudioSource>();
		Assert.Equal("mainMenu", audio.clip.name);
		Assert.True(audio.isPlaying);
		Assert.Equal(0, audio.volume);
		Assert.Equal(scene.sound.soundImageMute, scene.sound.soundButton.GetComponent<Image>().sprite);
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
		Wait(7);
		GameObject candy = Assert.Single(Candies());
		Assert.Equal("Candy9(Clone)", candy.name);
		Assert.Equal(0, candy.GetComponent<Rigidbody2D>().velocity.y);
		Assert.True(scene.menu.tutorialText.activeSelf);
		Assert.NotNull(Find("Hand(Clone)"));
		Assert.True(scene.Tap("Candy"));
		Assert.Equal("1", Text("1.ScoreCount-Text"));
		Assert.False(scene.menu.tutorialText.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt(SharedData.showTutorial));
		Wait(3);
		Assert.Null(Find("Hand(Clone)"));
		Assert.NotEmpty(Candies());
	}
}
