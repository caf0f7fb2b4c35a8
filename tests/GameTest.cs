using System;
using System.IO;
using System.Linq;
using Ads;
using Billing;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as a new player would: empty PlayerPrefs, a new game server, the ad and
/// store stand-ins answering as they do by default, and the console captured. A test fails on any error
/// that the game logs.
/// </summary>
public abstract class GameTest : IDisposable
{
	readonly TextWriter console = Console.Out;
	protected readonly StringWriter output = new StringWriter();
	protected readonly GameServer server;
	protected Scene scene;

	protected GameTest()
	{
		Console.SetOut(output);
		PlayerPrefs.DeleteAll();
		UnityAds.videoReady = UnityAds.videoWatched = true;
		Store.paid = false;
		UnityEngine.Random.InitState(7);
		server = Scene.StartServer();
		scene = new Scene(false);
	}

	public void Dispose()
	{
		server.Stop();
		Console.SetOut(console);
		Assert.DoesNotContain("Error", output.ToString());
	}

	protected static void Wait(float seconds) { Engine.Run(seconds); }

	protected void Press(string button) { Assert.True(scene.Press(button), button); }

	protected static string Text(string name) { return UnityEngine.Object.FindObjectsOfType<Text>().First(t => t.name == name).text; }

	protected static GameObject Find(string name) { return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(o => o.name == name); }

	protected static GameObject[] Candies() { return GameObject.FindGameObjectsWithTag("Candy"); }

	protected GameObject Panel(string name) { return (GameObject)typeof(MenuManager).GetField(name).GetValue(scene.menu); }

	/// <summary>The splash, the loading screen and the board's drop take about 8 seconds.</summary>
	protected static void WaitForMenu() { Wait(8.5f); }

	/// <summary>From the menu, a round past the first-play tutorial runs after READY, SET, GO.</summary>
	protected void StartRound(string playButton = "1.Play-Button")
	{
		PlayerPrefs.SetInt(SharedData.showTutorial, 1);
		Press(playButton);
		Wait(6.1f);
	}

	/// <summary>Taps the lowest candy four times a second.</summary>
	protected void KeepTapping(float seconds)
	{
		for (float t = 0; t < seconds; t += 0.25f)
		{
			if (Candies().Length > 0)
				scene.Tap("Candy");
			Wait(0.25f);
		}
	}

	/// <summary>Lets the candies fall untouched until the game-over popup has opened.</summary>
	protected void MissUntilGameOver()
	{
		for (int i = 0; i < 30 && !Panel("gameOverPanel").activeSelf; i++)
			Wait(1);
		Wait(1);
		Assert.True(Panel("gameOverPanel").activeSelf);
	}
}
