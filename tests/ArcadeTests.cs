/*
 * Drives arcade rounds through the shared game fixture: each test opens the menu, starts an arcade
 * round, spawns or taps candies and then checks saved preferences, panels and candy state after
 * set waits of game time. StartArcadeRoundPastItsTutorial marks the arcade tutorial as seen before
 * the menu loads, so only the first test meets the tutorial. Special candies come from Drop, which
 * places them where a column's generator spawns.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ArcadeTests : GameTest
{
	/// <summary>Drops a special candy from a column, as GameManager's generator does.</summary>
	GameObject Drop(int special, int column)
	{
		// Index i gives the prefab named SpecialCandy{i+1}, as the taps below show: 0 is the
		// cactus, 1 the freeze candy and 2 the timer candy.
		return Object.Instantiate(scene.game.specialCandies[special], scene.game.generators[column].transform.position, Quaternion.identity);
	}

	void StartArcadeRoundPastItsTutorial()
	{
		// The flag must be set before the menu loads for the tutorial to be skipped; the first
		// test shows that closing the tutorial stores this same 1.
		PlayerPrefs.SetInt(SharedData.showArcadeTutorial, 1);
		WaitForMenu();
		StartRound("2.ArcadePlay-Button");
	}

	[Fact]
	public void TheFirstArcadeRoundShowsItsTutorialIgnoresTouchesAndCloseStartsIt()
	{
		WaitForMenu();
		StartRound("2.ArcadePlay-Button");
		Assert.True(scene.game.isArcadeMode);
		Assert.True(scene.menu.arcadeTutorialImage.activeSelf);
		Assert.True(scene.game.arcadeTutorialActive);
		// A plain candy is spawned by hand because the tutorial holds the round, so there is
		// something to tap.
		Object.Instantiate(scene.game.candies[0], scene.game.generators[0].transform.position, Quaternion.identity);
		Wait(0.5f);
		Assert.True(scene.Tap("Candy"));
		// The tap lands, yet the candy stays and no score is stored: touches do nothing until the
		// tutorial is closed.
		Assert.Single(Candies());
		Assert.Equal(0, PlayerPrefs.GetInt(SharedData.gameScore));
		Press("1.CloseArcadeTutorial-Button");
		Assert.False(scene.menu.arcadeTutorialImage.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt(SharedData.showArcadeTutorial));
		Assert.True(scene.Tap("Candy"));
		Assert.Equal(1, PlayerPrefs.GetInt(SharedData.gameScore));
		// 1.1 s into the running round, spawning has gone on.
		Wait(1.1f);
		Assert.NotEmpty(Candies());
	}

	[Fact]
	public void AFreezeCandyHoldsTheRoundUntilTheFrozenCandiesAreTappedAway()
	{
		StartArcadeRoundPastItsTutorial();
		Wait(1);
		Drop(1, 0);
		Wait(0.1f);
		Assert.True(scene.Tap("SpecialCandy2"));
		Wait(0.2f);
		// Only plain candies, whose names start with Candy, must be frozen, meaning standing still
		// and showing a sprite whose name ends in Frozen.
		GameObject[] frozen = Candies().Where(c => c.name.StartsWith("Candy")).ToArray();
		Assert.NotEmpty(frozen);
		Assert.All(frozen, c => Assert.Equal(0, c.GetComponent<Rigidbody2D>().velocity.y));
		Assert.All(frozen, c => Assert.EndsWith("Frozen", c.GetComponent<SpriteRenderer>().sprite.name));
		// Three seconds on the count is unchanged, so no frozen candy fell away or broke while the
		// freeze held.
		Wait(3);
		Assert.Equal(frozen.Length, Candies().Length);
		foreach (GameObject candy in frozen)
			Assert.True(scene.Tap(candy.name));
		// Once every frozen candy has been tapped away, spawning goes on within 1.1 s.
		Wait(1.1f);
		Assert.NotEmpty(Candies());
	}

	[Fact]
	public void ATimerCandyHalvesTheSpawnTimerAndSpecialCandiesOnTheFloorWakeNobody()
	{
		StartArcadeRoundPastItsTutorial();
		KeepTapping(4);
		// timer is private in GameManager, so it is read by reflection, and the cast assumes it
		// holds a float.
		System.Reflection.FieldInfo timer = typeof(GameManager).GetField("timer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		float before = (float)timer.GetValue(scene.game);
		GameObject timerCandy = Drop(2, 1);
		Assert.True(scene.Tap(timerCandy.name));
		// Compared to 3 decimal places: a timer of 1.6 before the tap must read 0.800 after it.
		Assert.Equal(before / 2, (float)timer.GetValue(scene.game), 3);
		// A second timer candy is left untapped; after 3 s of tapping it is gone with no seenCandy
		// sound and no game over.
		Drop(2, 2);
		KeepTapping(3);
		Assert.Null(Find("SpecialCandy3(Clone)"));
		Assert.DoesNotContain("Sound: seenCandy", output.ToString());
		Assert.False(Panel("gameOverPanel").activeSelf);
	}

	[Fact]
	public void TappingACactusEndsTheRoundUnlessAnExtraLifeAbsorbsIt()
	{
		StartArcadeRoundPastItsTutorial();
		// One saved extra life means the first cactus tap empties the screen and spends the life
		// instead of ending the round.
		PlayerPrefs.SetInt(SharedData.rewardLife, 1);
		KeepTapping(1);
		Assert.True(scene.Tap(Drop(0, 3).name));
		Wait(0.6f);
		Assert.Empty(Candies());
		Wait(1.5f);
		Assert.Equal(0, PlayerPrefs.GetInt(SharedData.rewardLife));
		KeepTapping(1);
		Assert.NotEmpty(Candies());
		// With no life left, the second cactus ends the round within 2.7 s.
		Assert.True(scene.Tap(Drop(0, 3).name));
		Wait(2.7f);
		Assert.True(Panel("gameOverPanel").activeSelf);
	}
}
