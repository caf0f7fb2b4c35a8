// The host's part: builds the objects, tags, children and inspector values that the game's scene would
// hold, with the stand-in engine, and wires each button to its handler as the scene's onClick would.
// No game logic lives here; the scripts in src/ do the work.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
	/// <summary>
	/// Keyed by the button object's full name, so a later button of the same name would replace the
	/// entry. Each entry keeps the object, so Press can check that it is active, and keeps a click
	/// that hands that object to its handler.
	/// </summary>
	public readonly Dictionary<string, (GameObject button, Action click)> buttons = new Dictionary<string, (GameObject, Action)>();
	public readonly MenuManager menu;
	public readonly GameManager game;
	public readonly SoundManager sound;
	/// <summary>
	/// Filled by the constructor with Character1 to Character3 in order. GameManager.characters
	/// gets this same array, not a copy.
	/// </summary>
	public readonly GameObject[] characters = new GameObject[3];

	/// <summary>Starts the game server's stand-in and sends the code's API host to it.</summary>
	public static GameServer StartServer()
	{
		GameServer server = new GameServer();
		// Engine.Reset leaves this entry alone, so a server started here keeps serving every Scene
		// built afterwards.
		WWW.redirects["games-api.example"] = server.url;
		return server;
	}

	/// <summary>A new start of the game: a fresh world, with the saved PlayerPrefs.</summary>
	public Scene(bool amazonBuild)
	{
		// This must come first: every GameObject constructor adds itself to the engine's object
		// list, and a reset after building would drop the whole scene.
		Engine.Reset();
		Make("Main Camera", null, 0, 0, "MainCamera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);

		GameObject soundObject = Make("SoundManager", null, 0, 0, "SoundManager");
		soundObject.AddComponent<AudioSource>();
		// No Awake runs here. Reset left the engine not playing, so Awake and OnEnable of every
		// behaviour wait for the first Engine.Step. By then every field set in this constructor is
		// in place, as serialized values would be.
		sound = soundObject.AddComponent<SoundManager>();
		// Each name must be a public field of SoundManager; otherwise GetField gives null and the
		// SetValue call throws.
		foreach (string clip in new[] { "attackCandy", "buttonPress", "candyBreak", "candyHit", "gamePlay", "mainMenu", "timer", "seenCandy", "splashScreen", "rewardpopup", "success", "cactiCandy", "freezeCandy", "timerCandy" })
			typeof(SoundManager).GetField(clip).SetValue(sound, new AudioClip(clip));
		sound.soundImageNormal = new Sprite("soundOn");
		sound.soundImageMute = new Sprite("soundOff");

		menu = Make("MenuManager", null, 0, 0, "MenuManager").AddComponent<MenuManager>();
		game = Make("GameManager", null, 0, 0, "GameManager").AddComponent<GameManager>();
		Make("Platform", null, 0, -4.5f, "Platform").AddComponent<BoxCollider2D>().size = new Vector2(12, 1);
		game.generators = Enumerable.Range(1, 4).Select(i => Make("Generator" + i, null, 0, 6)).ToArray();

		// An inactive root: the prefabs under it never wake or update, and tag and type searches
		// skip them. Their own activeSelf stays true, and Instantiate copies it with no parent, so
		// a clone such as Candy1(Clone) comes out active.
		Transform prefabs = Make("Prefabs", null, 0, 0, null, false).transform;
		game.candies = Enumerable.Range(1, 12).Select(i => Candy("Candy" + i, prefabs)).ToArray();
		game.specialCandies = Enumerable.Range(1, 3).Select(i => Candy("SpecialCandy" + i, prefabs)).ToArray();
		game.sprinkles = Make("Sprinkles", prefabs);
		game.sprinkles.AddComponent<SpriteRenderer>();
		game.sprinkleSprites = Sprites("sprinkles", 4);
		game.handPrefab = Make("Hand", prefabs);
		game.handPrefab.AddComponent<SpriteRenderer>();

		GameObject canvas = Make("Canvas");
		menu.splashScreen = Make("SplashScreen", canvas.transform);
		menu.logoImage = Make("Logo-Image", menu.splashScreen.transform).AddComponent<Image>();
		menu.logoFrames = Sprites("logo", 4);
		menu.LoadingScreen = Make("LoadingScreen", canvas.transform, 0, 0, null, false);
		menu.fadePanel = Make("Fade-Panel", canvas.transform);
		menu.fadePanel.AddComponent<Image>().color = new Color(0, 0, 0, 1);

		// Also an inactive root. Nothing under CorePackage wakes, updates or is found by
		// FindGameObjectWithTag until CorePackage is set active. Setting it active then runs Awake
		// and OnEnable down its active children.
		menu.CorePackage = Make("CorePackage", null, 0, 0, null, false);
		Transform core = menu.CorePackage.transform;
		AdsManager ads = Make("AdsManager", core, 0, 0, "AdsManager").AddComponent<AdsManager>();
		ads.moreGamesURL = "https://example.com/more-games";
		Make("FBManager", core, 0, 0, "FBManager").AddComponent<FBManager>().shareURL = "https://example.com/candies";
		Make("IAPManager", core, 0, 0, "IAPManager").AddComponent<IAPManager>().removeAdsProductID = "remove_ads";
		LeaderboardManager leaderboard = Make("LeaderboardManager", core, 0, 0, "LeaderboardManager").AddComponent<LeaderboardManager>();
		// The same amazonBuild flag goes to both LeaderboardManager and RateUsmanager, so the two
		// always agree.
		leaderboard.isAmazonBuild = amazonBuild;
		leaderboard.googlePlayGames_Leaderboard_1_ID = "high_scores";
		leaderboard.googlePlayGames_Achievement_1_ID = "first_candies";
		leaderboard.amazon_Leaderboard_ID = "amazon_high_scores";
		RateUsmanager rateUs = Make("RateUsManager", core, 0, 0, "RateUsManager").AddComponent<RateUsmanager>();
		rateUs.isAmazonBuild = amazonBuild;
		rateUs.rateUsAndroidPackage = "com.example.candies";
		rateUs.rateUsIOSID = "id000000000";
		rateUs.rateUsAmazonURL = "com.example.candies";

		// Each character stands above the floor, with its jump position below it, so that a run
		// towards a landed candy reaches the jump height in about a second and a half.
		for (int i = 0; i < 3; i++)
		{
			// For i = 0, 1 and 2 this places the characters at x = -1.8, 0 and 1.8, all at y =
			// -1.5 and all tagged Character.
			GameObject character = characters[i] = Make("Character" + (i + 1), core, -1.8f + 1.8f * i, -1.5f, "Character");
			character.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			character.AddComponent<SpriteRenderer>().sprite = new Sprite("character" + (i + 1));
			// An inactive child, so it starts hidden while the character itself is active.
			Make("Sweat", character.transform, 0, 0, null, false);
			CharacterController controller = character.AddComponent<CharacterController>();
			controller.exclamationSprite = new Sprite("exclamation");
			controller.jumpSprites = Sprites("jump", 3);
			// Parented to CorePackage rather than to the character, so it stays put when the
			// character moves. Character2, for example, gets its jump position at (0, -1.55).
			controller.jumpPosition = Make("JumpPosition" + (i + 1), core, character.transform.position.x, new[] { -1.4f, -1.55f, -1.65f }[i]).transform;
		}
		game.characters = characters;
		game.clouds = new[] { Make("Cloud1", core, -3, 4), Make("Cloud2", core, 2, 3.5f) };
		menu.board = Make("Board", core, 0, 9);
		menu.boardRestPosition = Make("BoardRestPosition", core, 0, 3).transform;

		// Like every panel below, this one is made inactive, and Press refuses its buttons until
		// the panel is shown.
		GameObject main = menu.mainMenuPanel = Make("MainMenu-Panel", core, 0, 0, null, false);
		Button(main, "1.Play-Button", b => menu.PlayButtonPressed(b));
		// Both play buttons reach the same handler; only the button object passed in tells the two
		// apart.
		Button(main, "2.ArcadePlay-Button", b => menu.PlayButtonPressed(b));
		Button(main, "3.Leaderboard-Button", b => menu.LeaderboardPressed());
		Button(main, "4.MoreGames-Button", b => menu.MoreGamesPressed());
		sound.soundButton = Button(main, "5.Music-Button", b => menu.MusicPressed());
		sound.soundButton.GetComponent<Image>().sprite = sound.soundImageNormal;
		Button(main, "6.Tutorial-Button", b => menu.TutorialPressed());
		Button(main, "7.NoAds-Button", b => menu.NoAdsPressed());
		Button(main, "8.Restore-Button", b => menu.RestorePressed());
		Label(main, "10.BestScoreCount-Text", "0");
		Label(main, "12.LastRoundScoreCount-Text", "0");

		GameObject layer = menu.gameLayerPanel = Make("GameLayer-Panel", core, 0, 0, null, false);
		Label(layer, "1.ScoreCount-Text", "0");
		Label(layer, "2.GameStart-Text", "READY");
		Button(layer, "3.Pause-Button", b => menu.PauseButtonPressed());
		menu.levelUp = Label(layer, "4.LevelUp-Text", string.Empty).GetComponent<Text>();
		// One object shared by MenuManager, GameManager and, further down, the gift box's
		// DailyRewardImageInGamePlay.
		menu.DailyRewardImage = game.dailyRewardImage = Make("5.DailyReward-Image", layer.transform);
		game.dailyRewardImage.AddComponent<Image>();

		GameObject pause = menu.pauseMenuPanel = Make("PauseMenu-Panel", core, 0, 0, null, false);
		Make("0.Background-Image", pause.transform).AddComponent<Image>();
		Button(pause, "1.PauseBack-Button", b => menu.PauseBackButtonPressed());
		Button(pause, "2.PauseRetry-Button", b => menu.PauseRetryButtonPressed());
		Button(pause, "3.PauseResume-Button", b => menu.PauseResumeButtonPressed());

		GameObject over = menu.gameOverPanel = Make("GameOver-Panel", core, 0, 0, null, false);
		Make("0.Background-Image", over.transform).AddComponent<Image>();
		Button(over, "1.GameOverBack-Button", b => menu.GameOverBackButtonPressed());
		Button(over, "2.GameOverRetry-Button", b => menu.GameOverRetryButtonPressed());
		Button(over, "5.Resume-Button", b => menu.GameOverResumeOrRevivalButtonPressed());
		Label(over, "7.BestScoreCount-Text", "0");
		Label(over, "9.LastRoundScoreCount-Text", "0");
		Label(over, "10.ResumeWatchAd-Text", "Watch a video to go on");
		// Button returns the button object, so the Timer-Text label becomes a child of the revival
		// button. That button and 5.Resume-Button run the same handler.
		Label(Button(over, "11.RevivalTimerAndDescription-Button", b => menu.GameOverResumeOrRevivalButtonPressed()), "Timer-Text", "10");
		Button(Make("12.ShareAndAdsBackground-Image", over.transform), "1.Share-Button", b => menu.ShareOnFacebookPressed());

		GameObject tutorial = menu.tutorialPanel = Make("Tutorial-Panel", core, 0, 0, null, false);
		Button(tutorial, "0.TutorialBack-Button", b => menu.TutorialBackPressed());
		Make("1.Background-Image", tutorial.transform).AddComponent<Image>();
		menu.tutorialPart1Sprite = new Sprite("tutorialPart1");
		menu.tutorialPart2Sprite = new Sprite("tutorialPart2");
		Make("2.Popup-Image", tutorial.transform).AddComponent<Image>().sprite = menu.tutorialPart1Sprite;
		Label(tutorial, "3.Header-Text", "TUTORIAL(1/2)");
		Make("4.TouchCircle-Image", tutorial.transform, 0, 0, null, false).AddComponent<Image>();
		Make("5.Hand-Image", tutorial.transform, 60, -20).AddComponent<Image>();
		Label(tutorial, "6.Description-Text", "tap to break");
		Make("7.EnemyPosition", tutorial.transform, 0, 40);

		menu.facebookPanel = Popup("Facebook-Panel", core, "1.FacebookShare-Button", () => menu.ShareOnFacebookPressed(), "2.FacebookBack-Button");
		menu.rateUsPanel = Popup("RateUs-Panel", core, "1.RateUs-Button", () => menu.RateUsPressed(), "2.RateUsBack-Button");

		menu.RewardUI = Make("RewardUI", core, 0, 0, null, false);
		GameObject lightShine = Make("LightShine-Image", menu.RewardUI.transform);
		lightShine.AddComponent<Image>();
		lightShine.AddComponent<LightShineANimationScript>().frames = Sprites("lightShine", 3);
		// Declared first so that the click lambda can name gift. The lambda reads the variable
		// when the button is pressed, after the next line has filled it.
		GiftBoxAnimationScript gift = null;
		gift = Button(menu.RewardUI, "GiftBox", b => gift.GetReward()).AddComponent<GiftBoxAnimationScript>();
		gift.animFrames = Sprites("giftOpen", 3);
		gift.RewardText = Label(menu.RewardUI, "RewardText", string.Empty);
		gift.RewardText.SetActive(false);
		gift.RewardImage = Make("RewardImage", menu.RewardUI.transform, 0, 0, null, false);
		gift.RewardImage.AddComponent<Image>();
		gift.BestScore = new Sprite("rewardBestScore");
		gift.Life = new Sprite("rewardLife");
		gift.RandomScore = new Sprite("rewardRandomScore");
		gift.DailyRewardImageInGamePlay = game.dailyRewardImage;

		menu.tutorialText = Label(Make("Tutorial", core), "TutorialText", "Tap the candy before it falls");
		menu.tutorialText.SetActive(false);
		menu.arcadeTutorialImage = Make("ArcadeTutorial-Image", core, 0, 0, null, false);
		menu.arcadeTutorialImage.AddComponent<Image>();
		Button(menu.arcadeTutorialImage, "1.CloseArcadeTutorial-Button", b => menu.CloseArcadeTutorial());
	}

	/// <summary>
	/// Sets the parent before the position, so x and y are world coordinates whatever the parent
	/// is, and sets the active flag last. A null tag keeps the default Untagged.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, string tag = null, bool active = true)
	{
		GameObject made = new GameObject(name);
		made.transform.parent = parent;
		made.transform.position = new Vector3(x, y, 0);
		made.tag = tag ?? made.tag;
		made.SetActive(active);
		return made;
	}

	static Sprite[] Sprites(string name, int count)
	{
		// Names are numbered from 1: Sprites("jump", 3) gives jump1, jump2 and jump3.
		return Enumerable.Range(1, count).Select(i => new Sprite(name + i)).ToArray();
	}

	/// <summary>
	/// Builds a prefab candy: tagged Candy, scaled to 0.3, with a rigidbody and a 2 by 2 box
	/// collider. Its extra sprites take the candy's name, so Candy3 gets Candy3Broken and
	/// Candy3Frozen.
	/// </summary>
	static GameObject Candy(string name, Transform prefabs)
	{
		GameObject candy = Make(name, prefabs, 0, 0, "Candy");
		candy.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
		candy.AddComponent<SpriteRenderer>().sprite = new Sprite(name);
		candy.AddComponent<Rigidbody2D>();
		candy.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
		CandyController controller = candy.AddComponent<CandyController>();
		controller.brokenCandy = new Sprite(name + "Broken");
		controller.freezeCandy = new Sprite(name + "Frozen");
		return candy;
	}

	/// <summary>
	/// The stored action hands this same button to the handler, so a handler that takes the button
	/// can tell which one was pressed.
	/// </summary>
	GameObject Button(GameObject parent, string name, Action<GameObject> click)
	{
		GameObject button = Make(name, parent.transform);
		button.AddComponent<Image>();
		buttons[name] = (button, () => click(button));
		return button;
	}

	static GameObject Label(GameObject parent, string name, string text)
	{
		GameObject label = Make(name, parent.transform);
		label.AddComponent<Text>().text = text;
		return label;
	}

	/// <summary>
	/// Builds an inactive popup with a background, one action button and a back button. The back
	/// button passes its own panel, so one handler closes either popup.
	/// </summary>
	GameObject Popup(string name, Transform parent, string buttonName, Action click, string backName)
	{
		GameObject panel = Make(name, parent, 0, 0, null, false);
		Make("0.Background-Image", panel.transform).AddComponent<Image>();
		Button(panel, buttonName, b => click());
		Button(panel, backName, b => menu.FacebookAndRateUsBackButtonPressed(panel));
		return panel;
	}

	/// <summary>Puts the pointer over the first active object whose name starts so, for one frame.</summary>
	public bool Tap(string name)
	{
		// Only active objects are searched, in the order they were made, and the name is matched
		// as an ordinal prefix. Tap("Candy") therefore skips the inactive prefabs and finds the
		// first live clone, such as Candy1(Clone).
		Engine.pointerOver = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(o => o.name.StartsWith(name, StringComparison.Ordinal));
		// The engine's bool conversion is false for null and also for a destroyed object.
		bool found = Engine.pointerOver;
		// Exactly one frame runs with the pointer set, so OnMouseOver reaches the object once.
		Engine.Step();
		Engine.pointerOver = null;
		return found;
	}

	/// <summary>Clicks an active button, as its onClick would; says so when it can't.</summary>
	public bool Press(string name)
	{
		// An exact name wins; otherwise the first button whose name starts with the given text is
		// used, so Press("1.Play") finds 1.Play-Button.
		if (!buttons.TryGetValue(name, out (GameObject button, Action click) wired))
			wired = buttons.Values.FirstOrDefault(b => b.button.name.StartsWith(name, StringComparison.Ordinal));
		// When nothing matched, wired is the default tuple with a null button. activeInHierarchy
		// is also false for a button whose panel is inactive, such as any main menu button before
		// MainMenu-Panel is shown.
		if (wired.button is null || !wired.button.activeInHierarchy)
		{
			Console.WriteLine("No active button " + name);
			return false;
		}
		wired.click();
		return true;
	}

	/// <summary>Every active object with a Text, one a line.</summary>
	public static IEnumerable<string> Texts()
	{
		// Labels on inactive objects are left out, so hidden panels don't appear in the list.
		return UnityEngine.Object.FindObjectsOfType<Text>().Select(t => t.name + ": " + t.text);
	}
}
