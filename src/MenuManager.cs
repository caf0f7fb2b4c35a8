/*
 * Drives the front end of a Unity game from one MonoBehaviour: a timed splash and loading
 * sequence, the main menu, the READY/SET/GO countdown, pause, game over with an ad-funded revival,
 * the tutorial, and a daily-bonus check against a web API. The game and sound managers are driven
 * through SendMessage, and the ads, leaderboard, purchase, share and rate-us managers are found by
 * tag and reached through GetComponent. Screens change through chains in which a coroutine or an
 * iTween oncomplete callback, named by string, starts the next step, so renaming any of these
 * methods breaks a chain without a compile error. Flags such as isGamePaused, isGameOver and
 * isGameStartTextShowing gate the public button handlers so that a press only acts on the matching
 * screen. Pause sets Time.timeScale to 0, so the pause and resume steps wait on tweens that ignore
 * time scale rather than on WaitForSeconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SimpleJSON;
using System.Text;
using System.Collections.Generic;

public class MenuManager : MonoBehaviour
{
    public GameObject splashScreen;
    public Image logoImage;
    public Sprite[] logoFrames;
    public GameObject LoadingScreen;
    public GameObject CorePackage;
    public GameObject fadePanel;
    /// <summary>
    /// Logo frames per second; RunLogoAnimation multiplies Time.time by it to pick a sprite.
    /// </summary>
    float fps = 15.0f;
    private GameObject gameManager;
    private GameObject soundManager;
    private GameObject adsManager;
    private GameObject fbManager;
    private GameObject iAPManager;
    private GameObject leaderboardManager;
    private GameObject rateUsManager;
    public GameObject board;
    public Transform boardRestPosition;
    public GameObject mainMenuPanel;
    public GameObject pauseMenuPanel;
    public GameObject gameLayerPanel;
    public GameObject gameOverPanel;
    public GameObject facebookPanel;
    public GameObject rateUsPanel;
    public GameObject tutorialPanel;
    public Sprite tutorialPart1Sprite;
    public Sprite tutorialPart2Sprite;
    public GameObject tutorialText;
    public Text levelUp;
    public GameObject arcadeTutorialImage;
    /// <summary>
    /// True while a countdown or resume sequence is on screen; PauseButtonPressed refuses to pause
    /// while it is set.
    /// </summary>
    public bool isGameStartTextShowing;

    /// <summary>
    /// Read every frame by RunFadingAnimation; when both this and shouldFadeIn are true, fading out
    /// wins.
    /// </summary>
    private bool shouldFadeOut;
    private bool shouldFadeIn;
    private bool isCameraShaking;
    private Vector3 cameraOriginalPosition;
    /// <summary>
    /// Set when the pause panel opens and cleared by each pause-panel button before its action
    /// runs, so a repeated press of a pause-panel button is ignored.
    /// </summary>
    private bool isGamePaused;
    /// <summary>
    /// Whether the next game over may offer the ad-funded revival; cleared once the revival button
    /// is used and set again by back or retry, so one revival per run.
    /// </summary>
    private bool showRevival;
    /// <summary>
    /// Gates the three game-over buttons; each of them clears it, and GameOverAdFinishedShowing
    /// sets it again when the ad was not watched so the panel stays usable.
    /// </summary>
    private bool isGameOver;
    /// <summary>
    /// Tells the end of the next countdown to send ResumeGameAfterRevival instead of starting a
    /// fresh game; it is cleared when read.
    /// </summary>
    private bool resumeAfterRevival;
    private Vector3 handStartPos;
    private int userID;
    /// <summary>
    /// Latest daily-bonus flag from the server, kept so ShowMainMenuButtons can show the popup each
    /// time the menu returns, until UpdateStatusOnServer clears it.
    /// </summary>
    private bool showDailyBonusPopup;
    public GameObject RewardUI;
    public GameObject DailyRewardImage;
    /// <summary>
    /// Handle kept so a new game, or StopLevelUpTextsCoRoutine, can stop a pending level-up message
    /// before it fires.
    /// </summary>
    private Coroutine levelUpTextCoroutine;

    /// <summary>
    /// About 0.25 seconds of shake at decreaseFactor 1; ShakeCamera counts it down to 0 and leaves
    /// it there.
    /// </summary>
    float shakeDuration = 0.25f;
    float shakeAmount = 0.1f;
    float decreaseFactor = 1.0f;

    /// <summary>
    /// Says which panel the undo chain shrinks (the PAUSE_ values use the pause panel, the rest the
    /// game-over panel) and which screen follows. GAMEOVER_POPUP is only passed to
    /// HideGameLayerPanel.
    /// </summary>
    enum MenuStates
    {
        PAUSE_BACK, PAUSE_RETRY, PAUSE_RESUME, GAMEOVER_BACK, GAMEOVER_RETRY, GAMEOVER_RESUME, GAMEOVER_POPUP
    }

    /// <summary>
    /// Sets the flags for a fresh session, finds managers by tag and starts the splash sequence.
    /// Unity's tag search only returns active objects, so the lookups are repeated in ShowMainMenu
    /// after CorePackage is activated.
    /// </summary>
    void Start()
    {
        isGamePaused = false;
        isGameStartTextShowing = false;
        showRevival = true;
        isGameOver = false;
        resumeAfterRevival = false;
        gameManager = GameObject.FindGameObjectWithTag("GameManager");
        soundManager = GameObject.FindGameObjectWithTag("SoundManager");
        adsManager = GameObject.FindGameObjectWithTag("AdsManager");
        fbManager = GameObject.FindGameObjectWithTag("FBManager");
        iAPManager = GameObject.FindGameObjectWithTag("IAPManager");
        leaderboardManager = GameObject.FindGameObjectWithTag("LeaderboardManager");
        rateUsManager = GameObject.FindGameObjectWithTag("RateUsManager");
        // Id saved from an earlier config response, 0 when none has been stored; it is sent as the
        // query id in GetGameConfigurations.
        userID = PlayerPrefs.GetInt(SharedData.userID, 0);
        showDailyBonusPopup = false;
        // Known from the start, so a tutorial left before it stores the hand puts it back here.
        handStartPos = tutorialPanel.transform.FindChild("5.Hand-Image").position;
        // soundManager must already be set here, because the splash sequence sends it a music
        // message at once.
        ShowSplashScreen();
		Debug.Log ("Text");
    }
    // get game configs
    private IEnumerator GetGameConfigurations()
    {
        // Fetches the config for the stored id once the menu is up. A transport error is only
        // logged, and a body that contains the text null anywhere is skipped whole. Otherwise the
        // user id, daily-bonus flag and default ad network are parsed; int.Parse and bool.Parse
        // throw if a value is not a valid number or boolean, which ends the coroutine before
        // anything is stored.
        string gameConfigURL = "https://games-api.example/api/games/candy_rain_config?id=" + userID.ToString();
        WWW gameConfigRequest = new WWW(gameConfigURL);
        // Yielding a WWW resumes the coroutine once the request has finished, successfully or not.
        yield return gameConfigRequest;
        if (gameConfigRequest.error == null)
        {
            string requestData = gameConfigRequest.text;
            Debug.Log("*** GameConfigRequest Data: ***" + requestData);
            if (!requestData.Contains("null"))
            {
                var gameConfigData = JSON.Parse(requestData);

                int currentUserId = int.Parse(gameConfigData["user"]["id"].Value);
                bool isDailyBonusActive = bool.Parse(gameConfigData["user"]["is_daily_bonus_active"].Value);
                int defaultAdNetwork = int.Parse(gameConfigData["game_config"]["defaultAdNetwork"].Value);
                Debug.Log("DEFAULD AD:\t" + defaultAdNetwork);
                // Adopting and saving the server's id means later config requests and the bonus
                // update use it instead of the initial 0.
                userID = currentUserId;
                showDailyBonusPopup = isDailyBonusActive;
                
                // Stored for the ads code to read; this class only writes it.
                PlayerPrefs.SetInt(CoreData.defaultAdNetwork, defaultAdNetwork);
                PlayerPrefs.SetInt(SharedData.userID, userID);
                // Shows the popup at once unless a game is running; if one is, the flag waits for
                // ShowMainMenuButtons.
                ShowDailyBonusPopup(showDailyBonusPopup);
            }
        }
        else
        {
            Debug.Log("*** GameConfig Not Fetched ***");
        }
    }
    /// <summary>
    /// Does nothing when show is false or the game layer is active, so the reward never covers
    /// gameplay.
    /// </summary>
    private void ShowDailyBonusPopup(bool show)
    {
        if (show && !gameLayerPanel.activeInHierarchy)
        {
            soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.REWARDPoPUP);
            RewardUI.SetActive(true);
        }
    }
    private IEnumerator ShowDailyRewardWhenUserCameBackToMenu()
    {
        // Polls every 0.1 s until the main menu panel is active, then asks for the popup with true
        // instead of the stored flag.
        while (!mainMenuPanel.activeInHierarchy)
        {
            yield return new WaitForSeconds(0.1f);
        }
        ShowDailyBonusPopup(true);
        StopCoroutine(ShowDailyRewardWhenUserCameBackToMenu());
    }
    private IEnumerator UpdateDailyRewardStatus(string postData)
    {
        // Sends the body from composeGotRewardPostData with a JSON content type. A success
        // response is only logged through CallbackRewardGet and an error only logged; the local
        // flag stays cleared either way.
        string url = "https://games-api.example/api/games/update_candy_rain_user_daily_bonus_status";
        Dictionary<string,string> header = new Dictionary<string,string>();
        header["Content-Type"] = "application/json";
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] data = encoding.GetBytes(postData);
        //POST request
        WWW www = new WWW(url,data,header);
        yield return www;
        if (www.error == null)
        {
            Debug.Log(www.text);
            CallbackRewardGet(www.text);
        }
        else
        {
            Debug.Log(www.error);
        }
    }
    public void CallbackRewardGet(string response)
    {
        Debug.Log("-> Update Bet Status: " + response);
    }
    /// <summary>
    /// Builds the JSON by hand: for id 42 and false it returns
    /// {"id":42,"is_daily_bonus_active":false}. ToLower turns C#'s False into the JSON literal
    /// false.
    /// </summary>
    private string composeGotRewardPostData(int id, bool gotDailyReward)
    {
        string gotDailyRewardData = "\"is_daily_bonus_active\":" + gotDailyReward.ToString().ToLower();
        string userIDData = "\"id\":" + id.ToString();
        return "{" + userIDData + "," + gotDailyRewardData + "}";
    }
    /// <summary>
    /// Handler for claiming the reward. It clears the local flag before sending, so the menu stops
    /// showing the popup this session even if the request fails, and the server is sent that
    /// cleared flag for userID.
    /// </summary>
    public void UpdateStatusOnServer()
    {
        
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.SUCCESS);
        showDailyBonusPopup = false;
        string postData = composeGotRewardPostData(userID, showDailyBonusPopup);
        Debug.Log("--> PostData:\t" + postData);
        StartCoroutine(UpdateDailyRewardStatus(postData));
    }

    void ShowSplashScreen()
    {
        shouldFadeOut = true;
        shouldFadeIn = false;
        soundManager.SendMessage("PlayBackgroundMusic", SoundManager.BackgroundMusicType.SPLASH_SCREEN);
        StartCoroutine("FadeOutSplashPanel");
    }

    /// <summary>
    /// Timeline at timeScale 1: fade out for 1 s, hold for 2 s, fade back in for 1 s, then swap the
    /// splash for the loading screen and start fading out again. About 4 s pass before
    /// FadeOutMenuPanel begins.
    /// </summary>
    IEnumerator FadeOutSplashPanel()
    {
        yield return new WaitForSeconds(1.0f);
        shouldFadeOut = false;
        yield return new WaitForSeconds(2.0f);
        shouldFadeIn = true;
        yield return new WaitForSeconds(1.0f);
        shouldFadeIn = false;
        StopCoroutine("FadeOutSplashPanel");
        soundManager.SendMessage("StopBackgroundMusic");
        splashScreen.SetActive(false);
        // Set before the loading screen appears so the overlay fades away from it during
        // FadeOutMenuPanel's first second.
        shouldFadeOut = true;
        LoadingScreen.SetActive(true);
        StartCoroutine("FadeOutMenuPanel");
    }

    /// <summary>
    /// Ends the second fade-out after 1 s, then activates CorePackage and hands over to
    /// ShowMainMenu.
    /// </summary>
    IEnumerator FadeOutMenuPanel()
    {
        yield return new WaitForSeconds(1.0f);
        shouldFadeOut = false;
        yield return new WaitForSeconds(0.1f);
        CorePackage.SetActive(true);
        StartCoroutine("ShowMainMenu");
    }

    IEnumerator ShowMainMenu()
    {        
        LoadingScreen.SetActive(false);
        yield return new WaitForSeconds(0.25f);
        // Repeats the Start lookups now that CorePackage is active; objects that were inactive at
        // Start could not be found by tag then.
        adsManager = GameObject.FindGameObjectWithTag("AdsManager");
        fbManager = GameObject.FindGameObjectWithTag("FBManager");
        iAPManager = GameObject.FindGameObjectWithTag("IAPManager");
        leaderboardManager = GameObject.FindGameObjectWithTag("LeaderboardManager");
        rateUsManager = GameObject.FindGameObjectWithTag("RateUsManager");
        // Characters are initialised before the board drops; every active object tagged Character
        // gets the InitCharacter message.
        ActivateCharacters();
        DropDownBoard();
        soundManager.SendMessage("CheckUserSoundSettings");
        soundManager.SendMessage("PlayBackgroundMusic", SoundManager.BackgroundMusicType.MAIN_MENU);
        // The config fetch begins only after the menu starts. Its popup may appear before
        // ShowMainMenuButtons, which asks for it again while the flag is still set.
        StartCoroutine(GetGameConfigurations());
        StopCoroutine("ShowMainMenu");
    }

    void DropDownBoard()
    {        
        // Drops the board to the rest height in 1.5 s with an accelerating ease; iTween then sends
        // ShakeEarth to this object, which starts the shake that leads to the menu buttons.
        iTween.MoveTo(board, iTween.Hash("y", boardRestPosition.position.y, "time", 1.5f, "easetype", iTween.EaseType.easeInExpo, "onCompleteTarget", gameObject, "onComplete", "ShakeEarth"));
    }

    void ShakeEarth()
    {
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.TIMER);        
        // Saving the position before shaking lets ShakeCamera offset from it and restore it
        // exactly.
        cameraOriginalPosition = Camera.main.transform.position;
        isCameraShaking = true;
    }

    void ActivateCharacters()
    {
        GameObject[] characters = GameObject.FindGameObjectsWithTag("Character");
        for (int i = 0; i < characters.Length; i++)
        {
            characters[i].SendMessage("InitCharacter");
        }
    }

    /// <summary>
    /// Runs every frame, but the shake and fade advance by Time.deltaTime and the logo by
    /// Time.time, so all three stand still while timeScale is 0.
    /// </summary>
    void Update()
    {
        if (isCameraShaking)
        {
            ShakeCamera();
        }
        RunFadingAnimation();
        RunLogoAnimation();        
    }

    /// <summary>
    /// Each frame offsets the camera from its saved position by a random point within shakeAmount.
    /// When shakeDuration runs out it restores the camera and starts ShowMainMenuButtons, which is
    /// how the first menu appears. shakeDuration stays 0, so a later ShakeEarth would go straight
    /// to that branch.
    /// </summary>
    void ShakeCamera()
    {
        if (shakeDuration > 0)
        {
            Camera.main.transform.position = cameraOriginalPosition + Random.insideUnitSphere * shakeAmount;
            shakeDuration -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            isCameraShaking = false;
            shakeDuration = 0.0f;
            Camera.main.transform.position = cameraOriginalPosition;
            StartCoroutine("ShowMainMenuButtons");
        }
    }

    /// <summary>
    /// Shows the menu and its stored best and last scores unless it is already open, growing every
    /// child to 1.5 over 2.5 s and then, 0.5 s later, settling them back to 1. Everything after
    /// that block runs on every call, so the prompts, play-button shake and bonus popup also follow
    /// returns from games and from the tutorial.
    /// </summary>
    IEnumerator ShowMainMenuButtons()
    {        
        yield return new WaitForSeconds(0.75f);
        if (!mainMenuPanel.activeInHierarchy)
        {
            mainMenuPanel.SetActive(true);
            mainMenuPanel.transform.FindChild("10.BestScoreCount-Text").GetComponent<Text>().text = PlayerPrefs.GetInt(SharedData.bestScore, 0).ToString();
            mainMenuPanel.transform.FindChild("12.LastRoundScoreCount-Text").GetComponent<Text>().text = PlayerPrefs.GetInt(SharedData.gameScore, 0).ToString();
            for (int i = 0; i < mainMenuPanel.transform.childCount; i++)
            {
                iTween.ScaleTo(mainMenuPanel.transform.GetChild(i).gameObject, new Vector3(1.5f, 1.5f, 1.5f), 2.5f);
            }
            yield return new WaitForSeconds(0.5f);
            for (int i = 0; i < mainMenuPanel.transform.childCount; i++)
            {
                iTween.ScaleTo(mainMenuPanel.transform.GetChild(i).gameObject, new Vector3(1f, 1f, 1f), 0.5f);
            }
        }
        // The counter grows on each game over without a revival offer. On every fifth one (5, 10,
        // ...) a prompt is offered: Random.Range(0, 3) yields 0, 1 or 2, so rate-us gets two
        // chances in three unless it was pressed before. Otherwise, or if it was pressed, the
        // share panel shows unless a share has succeeded.
        int facebookAndRateUsCounter = PlayerPrefs.GetInt(SharedData.facebookAndRateUsCounter, 0);
        if (facebookAndRateUsCounter > 0 && (facebookAndRateUsCounter % 5) == 0)
        {
            int decider = Random.Range(0, 3);
            if (decider <= 1 && PlayerPrefs.GetInt(SharedData.rateUsPressed, 0) == 0)
            {
                rateUsPanel.SetActive(true);
                // Grows the panel's first child, then CompleteFacebookOrRateUsPanel grows the
                // others, with the panel passed as the parameter.
                iTween.ScaleTo(rateUsPanel.transform.GetChild(0).gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.5f, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "CompleteFacebookOrRateUsPanel", "oncompleteparams", rateUsPanel));
            }
            else if (PlayerPrefs.GetInt(SharedData.facebookShareSuccessful, 0) == 0)
            {
                facebookPanel.SetActive(true);
                iTween.ScaleTo(facebookPanel.transform.GetChild(0).gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.5f, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "CompleteFacebookOrRateUsPanel", "oncompleteparams", facebookPanel));
            }
        }
        StartCoroutine("AnimatePlayButton");
        ShowDailyBonusPopup(showDailyBonusPopup);
    }

    /// <summary>
    /// Grows every child after the first, which the caller has already grown.
    /// </summary>
    private void CompleteFacebookOrRateUsPanel(GameObject panel)
    {
        for (int i = 1; i < panel.transform.childCount; i++)
        {
            iTween.ScaleTo(panel.transform.GetChild(i).gameObject, new Vector3(1f, 1f, 1f), 1.0f);
        }
    }

    /// <summary>
    /// Shakes the play button every 5 s for as long as it runs. Each pass stops all coroutines
    /// started under this name, itself included, and starts a fresh one, so extra copies started by
    /// later menu visits are cut back at the next pass.
    /// </summary>
    IEnumerator AnimatePlayButton()
    {
        yield return new WaitForSeconds(5.0f);
        iTween.ShakePosition(mainMenuPanel.transform.FindChild("1.Play-Button").gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
        StopCoroutine("AnimatePlayButton");
        StartCoroutine("AnimatePlayButton");
    }

    /// <summary>
    /// Changes the overlay's alpha by Time.deltaTime per frame, about 1 per second; at 60 fps each
    /// frame moves it by about 0.017. The colour is rebuilt as black each time, so any other tint
    /// on the panel is overwritten.
    /// </summary>
    void RunFadingAnimation()
    {
        if (shouldFadeOut)
        {
            fadePanel.GetComponent<Image>().color = new Color(0f, 0f, 0f, fadePanel.GetComponent<Image>().color.a - Time.deltaTime);
        }
        else
        {
            if (shouldFadeIn)
            {
                fadePanel.GetComponent<Image>().color = new Color(0f, 0f, 0f, fadePanel.GetComponent<Image>().color.a + Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Picks a frame from elapsed time: at 15 fps with 8 frames, Time.time 2.0 gives 30 % 8 = 6.
    /// logoFrames must hold at least one sprite.
    /// </summary>
    void RunLogoAnimation()
    {
        int index = (int)(Time.time * fps % logoFrames.Length);
        logoImage.sprite = logoFrames[index];
    }

    /// <summary>
    /// Runs at timeScale 1, so WaitForSeconds works here. Shows the game layer, grows all its
    /// children and counts READY, SET, GO one second apart with a tick each, then shrinks the text;
    /// iTween calls StartGame when that ends, about 4 s after the start. It expects the text to
    /// read READY on entry, which StartGame and CompleteResumeButtonActionPart4 restore.
    /// </summary>
    IEnumerator ShowGameLayerPanel()
    {
        soundManager.SendMessage("StopBackgroundMusic");
        isGameStartTextShowing = true;
        gameLayerPanel.SetActive(true);
        for (int i = 0; i < gameLayerPanel.transform.childCount; i++)
        {
            iTween.ScaleTo(gameLayerPanel.transform.GetChild(i).gameObject, new Vector3(1.0f, 1.0f, 1.0f), 1.0f);
        }
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.TIMER);
        yield return new WaitForSeconds(1f);
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.TIMER);
        GameObject gameStartText = gameLayerPanel.transform.FindChild("2.GameStart-Text").gameObject;
        gameStartText.GetComponent<Text>().color = new Color32(255, 174, 0, 255);
        gameStartText.GetComponent<Text>().text = "SET";
        yield return new WaitForSeconds(1f);
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.TIMER);
        gameStartText.GetComponent<Text>().color = new Color32(93, 188, 0, 255);
        gameStartText.GetComponent<Text>().text = "GO";
        yield return new WaitForSeconds(1f);
        iTween.ScaleTo(gameStartText, iTween.Hash("scale", new Vector3(0f, 0f, 0f), "time", 1f, "oncompletetarget", gameObject, "oncomplete", "StartGame", "oncompleteparams", gameStartText));
    }

    /// <summary>
    /// Puts the READY text back for the next countdown and lets pausing work again. After a watched
    /// revival ad it resumes the previous run instead of starting a new game. Any pending level-up
    /// message is stopped before a new one is scheduled.
    /// </summary>
    private void StartGame(GameObject gameStartText)
    {
        isGameStartTextShowing = false;
        gameStartText.GetComponent<Text>().color = new Color32(241, 80, 7, 255);
        gameStartText.GetComponent<Text>().text = "READY";
        soundManager.SendMessage("PlayBackgroundMusic", SoundManager.BackgroundMusicType.GAMEPLAY);
        if (resumeAfterRevival)
        {
            resumeAfterRevival = false;
            gameManager.SendMessage("ResumeGameAfterRevival");
        }
        else
        {
            gameManager.SendMessage("StartGame");
        }
        if (levelUpTextCoroutine != null)
        {
            StopCoroutine(levelUpTextCoroutine);
        }
        levelUpTextCoroutine = StartCoroutine(ShowLevelUpText());
    }
    /// <summary>
    /// Shows one random entry from SharedData.levelUpTexts 10 s into play, for 1.5 s. Random.Range
    /// with ints excludes the upper bound, so any index it returns is valid while the array is
    /// non-empty.
    /// </summary>
    IEnumerator ShowLevelUpText()
    {
        yield return new WaitForSeconds(10f);
        levelUp.text = SharedData.levelUpTexts[Random.Range(0,SharedData.levelUpTexts.Length)];
        yield return new WaitForSeconds(1.5f);
        levelUp.text = string.Empty;
    }
    /// <summary>
    /// Waits the 1 s that HideMainMenuButtons takes, shows the banner unless ads were removed,
    /// resets the score and displays it, then starts the countdown.
    /// </summary>
    IEnumerator PlayButtonAction()
    {
        yield return StartCoroutine("HideMainMenuButtons");
        if (PlayerPrefs.GetInt(SharedData.removeAds, 0) == 0)
        {
            adsManager.GetComponent<AdsManager>().ShowAdmobBanner();
        }
        // SendMessage runs the receiver at once, so UpdateScore, which reads the stored score,
        // runs after the reset.
        gameManager.SendMessage("ResetScoreForNewGame");
        UpdateScore();
        StartCoroutine("ShowGameLayerPanel");
    }

    /// <summary>
    /// Shrinks every menu child to 0 over 1 s and then deactivates the panel; callers yield on it
    /// so the next screen waits.
    /// </summary>
    IEnumerator HideMainMenuButtons()
    {
        for (int i = 0; i < mainMenuPanel.transform.childCount; i++)
        {
            iTween.ScaleTo(mainMenuPanel.transform.GetChild(i).gameObject, new Vector3(0f, 0f, 0f), 1.0f);
        }
        yield return new WaitForSeconds(1f);
        mainMenuPanel.SetActive(false);
    }

    /// <summary>
    /// Shows the score saved in PlayerPrefs, not a live value, so it only reflects what has been
    /// stored.
    /// </summary>
    void UpdateScore()
    {
        int score = PlayerPrefs.GetInt(SharedData.gameScore, 0);
        gameLayerPanel.transform.FindChild("1.ScoreCount-Text").GetComponent<Text>().text = score.ToString();
    }

    /// <summary>
    /// Freezes time first, so every pause-panel tween from here on passes ignoretimescale. The
    /// background grows and then CompletePauseAction grows the other children; if the panel is
    /// already active, only the freeze and the pause message happen.
    /// </summary>
    IEnumerator PauseButtonAction()
    {
        Time.timeScale = 0;
        gameManager.SendMessage("PauseGame", true);
        if (!pauseMenuPanel.activeInHierarchy)
        {
            pauseMenuPanel.SetActive(true);
            iTween.ScaleTo(pauseMenuPanel.transform.GetChild(0).gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.5f, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "CompletePauseAction"));
        }
        yield return null;
    }

    void CompletePauseAction()
    {
        for (int i = 1; i < pauseMenuPanel.transform.childCount; i++)
        {
            iTween.ScaleTo(pauseMenuPanel.transform.GetChild(i).gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.5f, "ignoretimescale", true));
        }
    }

    /// <summary>
    /// Sets isGameStartTextShowing before the panel shrinks, so pausing stays blocked through the
    /// resume countdown until CompleteResumeButtonActionPart4. The game manager is told to unpause
    /// here, while timeScale is still 0.
    /// </summary>
    IEnumerator PauseResumeButtonAction()
    {
        isGameStartTextShowing = true;
        gameManager.SendMessage("PauseGame", false);
        UndoPauseAction(MenuStates.PAUSE_RESUME);
        yield return null;
    }


    /// <summary>
    /// First stage of closing the pause or game-over panel: shrinks every child after the
    /// background, and each tween names CompleteUndoPausePart1 with the state as its parameter. The
    /// state rides along the whole chain to pick the panel and the next screen.
    /// </summary>
    void UndoPauseAction(MenuStates state)
    {
        if (state == MenuStates.PAUSE_BACK || state == MenuStates.PAUSE_RESUME || state == MenuStates.PAUSE_RETRY)
        {
            for (int i = 1; i < pauseMenuPanel.transform.childCount; i++)
            {
                iTween.ScaleTo(pauseMenuPanel.transform.GetChild(i).gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 0f), "time", 0.5f, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "CompleteUndoPausePart1", "oncompleteparams", state));
            }
        }
        else
        {
            for (int i = 1; i < gameOverPanel.transform.childCount; i++)
            {
                iTween.ScaleTo(gameOverPanel.transform.GetChild(i).gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 0f), "time", 0.5f, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "CompleteUndoPausePart1", "oncompleteparams", state));
            }
        }
    }

    /// <summary>
    /// Second stage: shrinks the background child and passes the state on to
    /// CompleteUndoPausePart2.
    /// </summary>
    private void CompleteUndoPausePart1(MenuStates state)
    {
        if (state == MenuStates.PAUSE_BACK || state == MenuStates.PAUSE_RESUME || state == MenuStates.PAUSE_RETRY)
        {
            iTween.ScaleTo(pauseMenuPanel.transform.GetChild(0).gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 0f), "time", 0.5f, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "CompleteUndoPausePart2", "oncompleteparams", state));
        }
        else
        {
            iTween.ScaleTo(gameOverPanel.transform.GetChild(0).gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 0f), "time", 0.5f, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "CompleteUndoPausePart2", "oncompleteparams", state));
        }
    }

    /// <summary>
    /// Final stage. From pause, resume runs a READY, SET, GO chain on tween callbacks because time
    /// is still frozen, while back and retry restore time and hide the game layer. From game over,
    /// back returns to the menu, resume starts the countdown directly, and retry passes through
    /// HideGameLayerPanel first.
    /// </summary>
    private void CompleteUndoPausePart2(MenuStates state)
    {
        if (state == MenuStates.PAUSE_BACK || state == MenuStates.PAUSE_RETRY || state == MenuStates.PAUSE_RESUME)
        {
            pauseMenuPanel.SetActive(false);
            if (state == MenuStates.PAUSE_RESUME)
            {
                soundManager.SendMessage("StopBackgroundMusic");
                isGameStartTextShowing = true;
                GameObject gameStartText = gameLayerPanel.transform.FindChild("2.GameStart-Text").gameObject;
                gameStartText.GetComponent<Text>().color = new Color32(241, 80, 7, 255);
                gameStartText.GetComponent<Text>().text = "READY";
                soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.TIMER);
                iTween.ScaleTo(gameStartText, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 1f, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "CompleteResumeButtonActionPart1", "oncompleteparams", gameStartText));
            }
            else
            {
                // Restored before HideGameLayerPanel, whose WaitForSeconds would never finish at
                // timeScale 0.
                Time.timeScale = 1;
                StartCoroutine("HideGameLayerPanel", state);
            }
        }
        else
        {
            gameOverPanel.SetActive(false);
            if (state == MenuStates.GAMEOVER_BACK)
            {
                soundManager.SendMessage("PlayBackgroundMusic", SoundManager.BackgroundMusicType.MAIN_MENU);
                StartCoroutine("ShowMainMenuButtons");
            }
            else if (state == MenuStates.GAMEOVER_RESUME)
            {
                StartCoroutine("ShowGameLayerPanel");
            }
            else if (state == MenuStates.GAMEOVER_RETRY)
            {
                StartCoroutine("HideGameLayerPanel", state);
            }
        }
    }

    /// <summary>
    /// Hides the resume button, its caption and the revival countdown, and resets the countdown to
    /// 10, the value shown before ShowRevivalTimer counts 9 down to 1.
    /// </summary>
    void DisableGameOverResumeAndRevival()
    {
        gameOverPanel.transform.FindChild("5.Resume-Button").gameObject.SetActive(false);
        gameOverPanel.transform.FindChild("10.ResumeWatchAd-Text").gameObject.SetActive(false);
        GameObject revivalTimerAndDescription = gameOverPanel.transform.FindChild("11.RevivalTimerAndDescription-Button").gameObject;
        revivalTimerAndDescription.SetActive(false);
        revivalTimerAndDescription.transform.GetChild(0).GetComponent<Text>().text = "10";
    }

    /// <summary>
    /// Mirror of DisableGameOverResumeAndRevival; back and retry call it so the next game over
    /// starts from the full revival layout.
    /// </summary>
    void EnableGameOverResumeAndRevival()
    {
        gameOverPanel.transform.FindChild("5.Resume-Button").gameObject.SetActive(true);
        gameOverPanel.transform.FindChild("10.ResumeWatchAd-Text").gameObject.SetActive(true);
        GameObject revivalTimerAndDescription = gameOverPanel.transform.FindChild("11.RevivalTimerAndDescription-Button").gameObject;
        revivalTimerAndDescription.SetActive(true);
        revivalTimerAndDescription.transform.GetChild(0).GetComponent<Text>().text = "10";
    }

    /// <summary>
    /// Shrinks the game layer over 1 s while ignoring time scale, but the WaitForSeconds after it
    /// uses scaled time, so callers must have restored timeScale. Candies are then destroyed and
    /// the state picks the next screen; PAUSE_RETRY and any other unlisted state fall to the last
    /// branch and replay the countdown.
    /// </summary>
    IEnumerator HideGameLayerPanel(MenuStates state)
    {
        for (int i = 0; i < gameLayerPanel.transform.childCount; i++)
        {
            iTween.ScaleTo(gameLayerPanel.transform.GetChild(i).gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 0f), "time", 1f, "ignoretimescale", true));
        }
        yield return new WaitForSeconds(1f);
        gameLayerPanel.SetActive(false);
        gameManager.SendMessage("DestroyAllCandiesAndStopGeneration");
        if (state == MenuStates.GAMEOVER_POPUP)
        {
            ShowGameOverPopUp();
        }
        else if (state == MenuStates.GAMEOVER_RETRY)
        {
            StartCoroutine("ShowGameLayerPanel");
        }
        else if (state == MenuStates.PAUSE_BACK)
        {
            soundManager.SendMessage("PlayBackgroundMusic", SoundManager.BackgroundMusicType.MAIN_MENU);
            StartCoroutine("ShowMainMenuButtons");
        }
        else
        {
            StartCoroutine("ShowGameLayerPanel");
        }
    }

    /// <summary>
    /// Resume countdown steps run on tween callbacks because timeScale stays 0 until Part4. Each
    /// step plays a tick, changes the text and tweens for 1 s.
    /// </summary>
    void CompleteResumeButtonActionPart1(GameObject gameStartText)
    {
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.TIMER);
        gameStartText.GetComponent<Text>().color = new Color32(255, 174, 0, 255);
        gameStartText.GetComponent<Text>().text = "SET";
        // Scaling to the size the text already has changes nothing visible and serves as a 1 s
        // delay that runs at timeScale 0.
        iTween.ScaleTo(gameStartText, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 1f, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "CompleteResumeButtonActionPart2", "oncompleteparams", gameStartText));
    }

    void CompleteResumeButtonActionPart2(GameObject gameStartText)
    {
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.TIMER);
        gameStartText.GetComponent<Text>().color = new Color32(93, 188, 0, 255);
        gameStartText.GetComponent<Text>().text = "GO";
        iTween.ScaleTo(gameStartText, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 1f, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "CompleteResumeButtonActionPart3", "oncompleteparams", gameStartText));
    }

    void CompleteResumeButtonActionPart3(GameObject gameStartText)
    {
        // Shrinks the GO text away before play resumes.
        iTween.ScaleTo(gameStartText, iTween.Hash("scale", new Vector3(0f, 0f, 0f), "time", 1f, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "CompleteResumeButtonActionPart4", "oncompleteparams", gameStartText));
    }

    /// <summary>
    /// Restores the READY text for the next countdown, unblocks pausing and unfreezes time.
    /// resumeAfterRevival is handled as in StartGame, but without the new-game branch.
    /// </summary>
    void CompleteResumeButtonActionPart4(GameObject gameStartText)
    {        
        gameStartText.GetComponent<Text>().color = new Color32(241, 80, 7, 255);
        gameStartText.GetComponent<Text>().text = "READY";
        isGameStartTextShowing = false;
        Time.timeScale = 1;
        soundManager.SendMessage("PlayBackgroundMusic", SoundManager.BackgroundMusicType.GAMEPLAY);
        if (resumeAfterRevival)
        {
            resumeAfterRevival = false;
            gameManager.SendMessage("ResumeGameAfterRevival");
        }
    }

    /// <summary>
    /// Yields one frame before closing; a null yield still resumes on the next frame while
    /// timeScale is 0.
    /// </summary>
    IEnumerator PauseBackButtonAction()
    {
        yield return null;
        UndoPauseAction(MenuStates.PAUSE_BACK);
    }

    /// <summary>
    /// The score is reset and shown while the pause panel closes, so the countdown after
    /// HideGameLayerPanel starts from the cleared score.
    /// </summary>
    IEnumerator PauseRetryButtonAction()
    {
        yield return null;
        gameManager.SendMessage("ResetScoreForNewGame");
        UpdateScore();
        UndoPauseAction(MenuStates.PAUSE_RETRY);
    }

    /// <summary>
    /// Sets isGameOver so the game-over buttons respond, then hides the game layer with
    /// GAMEOVER_POPUP, which opens the popup once the candies are cleared.
    /// </summary>
    IEnumerator ShowGameOverMenu()
    {
        yield return null;
        isGameOver = true;
        StartCoroutine("HideGameLayerPanel", MenuStates.GAMEOVER_POPUP);
    }

    /// <summary>
    /// Opens the panel only if it is closed, growing the background and then calling
    /// CompleteGameOverAction.
    /// </summary>
    void ShowGameOverPopUp()
    {
        if (!gameOverPanel.activeInHierarchy)
        {
            gameOverPanel.SetActive(true);
            iTween.ScaleTo(gameOverPanel.transform.GetChild(0).gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.5f, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "CompleteGameOverAction"));
        }
    }

    /// <summary>
    /// Chooses between the revival offer and the share area; the revival needs both showRevival and
    /// a ready Unity ad. Without it the share area shows, an interstitial may play and the
    /// share/rate-us counter goes up. Scores are filled in, the other children grow, and
    /// ShowRevivalTimer is started by name so the back, retry and resume handlers can stop it.
    /// </summary>
    void CompleteGameOverAction()
    {
        GameObject revivalPopup = gameOverPanel.transform.FindChild("11.RevivalTimerAndDescription-Button").gameObject;
        GameObject sharePopup = gameOverPanel.transform.FindChild("12.ShareAndAdsBackground-Image").gameObject;
        if (sharePopup.activeInHierarchy)
        {
            sharePopup.SetActive(false);
        }
        bool isAdLoaded = adsManager.GetComponent<AdsManager>().IsUnityAdsReady();
        if (showRevival && isAdLoaded)
        {
            EnableGameOverResumeAndRevival();
        }
        else
        {
            sharePopup.SetActive(true);
            ReplaceRevivalWithShare(true);
            // GetInt without a default returns 0 for a missing key, so the first stored count is
            // 1.
            int facebookAndRateUsCounter = PlayerPrefs.GetInt(SharedData.facebookAndRateUsCounter);
            facebookAndRateUsCounter++;
            PlayerPrefs.SetInt(SharedData.facebookAndRateUsCounter, facebookAndRateUsCounter);
        }
        gameOverPanel.transform.FindChild("7.BestScoreCount-Text").GetComponent<Text>().text = PlayerPrefs.GetInt(SharedData.bestScore, 0).ToString();
        gameOverPanel.transform.FindChild("9.LastRoundScoreCount-Text").GetComponent<Text>().text = PlayerPrefs.GetInt(SharedData.gameScore, 0).ToString();
        for (int i = 1; i < gameOverPanel.transform.childCount; i++)
        {
            iTween.ScaleTo(gameOverPanel.transform.GetChild(i).gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.5f, "ignoretimescale", true));
        }
        GameObject[] showRevivalTimerParams = new GameObject[2];
        showRevivalTimerParams[0] = revivalPopup;
        showRevivalTimerParams[1] = sharePopup;
        StartCoroutine("ShowRevivalTimer", showRevivalTimerParams);
    }

    /// <summary>
    /// Starts after 1 s and does anything only while showRevival is set, even when no ad was ready.
    /// It shakes the revival popup in a loop, counts 9 down to 1 a second apart, then shrinks it
    /// and calls HideRevivalPopup, about 10.5 s in all. It uses scaled time, which is 1 at game
    /// over.
    /// </summary>
    IEnumerator ShowRevivalTimer(GameObject[] showRevivalTimerParams)
    {
        yield return new WaitForSeconds(1f);
        GameObject revivalPopup = showRevivalTimerParams[0];
        GameObject sharePopup = showRevivalTimerParams[1];
        if (showRevival)
        {           
            iTween.ShakePosition(revivalPopup, iTween.Hash("x", 1.5f, "y", 1.5f, "z", 1.5f, "time", 1f, "looptype", "loop", "ignoretimescale", true)); 
            for (int i = 9; i > 0; i--)
            {
                revivalPopup.transform.GetChild(0).GetComponent<Text>().text = i.ToString();
                yield return new WaitForSeconds(1f);
            }
            GameObject[] hideRevivalPopupParams = new GameObject[2];
            hideRevivalPopupParams[0] = revivalPopup;
            hideRevivalPopupParams[1] = sharePopup;
            iTween.ScaleTo(revivalPopup, iTween.Hash("scale", new Vector3(0f, 0f, 0f), "time", 0.5f, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "HideRevivalPopup", "oncompleteparams", hideRevivalPopupParams));
        }
    }

    /// <summary>
    /// Replaces the expired offer with the share area: resets the count to 10, hides the revival
    /// items and grows the share area.
    /// </summary>
    void HideRevivalPopup(GameObject[] hideRevivalPopupParams)
    {
        hideRevivalPopupParams[0].transform.GetChild(0).GetComponent<Text>().text = "10";
        hideRevivalPopupParams[1].SetActive(true);
        DisableGameOverResumeAndRevival();
        iTween.ScaleTo(hideRevivalPopupParams[1], iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.5f, "ignoretimescale", true));
    }

    /// <summary>
    /// Takes the result of the revival ad. If it was watched, the revival is flagged so StartGame
    /// resumes the run, the game-over panel closes into a new countdown, and the share area is
    /// swapped in with no interstitial. If not, isGameOver is set again so the panel's buttons
    /// work, and the share area shows with a possible interstitial.
    /// </summary>
    public void GameOverAdFinishedShowing(bool didWatchAd)
    {
        if (didWatchAd)
        {
            resumeAfterRevival = true;
            UndoPauseAction(MenuStates.GAMEOVER_RESUME);
            ReplaceRevivalWithShare(false);
        }
        else
        {
            isGameOver = true;
            ReplaceRevivalWithShare(true);
        }
    }

    /// <summary>
    /// Interstitial pacing: with ads on and showAd true, the saved counter must exceed 2 and
    /// ShowAds must report success for it to reset to 0; otherwise it goes up by one. From 0, the
    /// fourth eligible game over tries an ad, and after a failed try each later one tries again.
    /// </summary>
    void ReplaceRevivalWithShare(bool showAd)
    {
        DisableGameOverResumeAndRevival();
        GameObject sharePopup = gameOverPanel.transform.FindChild("12.ShareAndAdsBackground-Image").gameObject;
        sharePopup.SetActive(true);
        iTween.ScaleTo(sharePopup, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.5f, "ignoretimescale", true));
        if (PlayerPrefs.GetInt(SharedData.removeAds, 0) == 0 && showAd)
        {
            int interstitialAdsCounter = PlayerPrefs.GetInt(SharedData.interstitialAdsCounter, 0);
            if (interstitialAdsCounter > 2 && adsManager.GetComponent<AdsManager>().ShowAds())
            {
                interstitialAdsCounter = 0;
                PlayerPrefs.SetInt(SharedData.interstitialAdsCounter, interstitialAdsCounter);
            }
            else
            {
                interstitialAdsCounter++;
                PlayerPrefs.SetInt(SharedData.interstitialAdsCounter, interstitialAdsCounter);
            }
        }
    }

    IEnumerator GameOverBackButtonAction()
    {
        yield return null;
        // Stopping the countdown first keeps it from starting to hide the revival popup on a panel
        // that is closing; the revival layout is then restored for the next game over.
        StopCoroutine("ShowRevivalTimer");
        EnableGameOverResumeAndRevival();
        UndoPauseAction(MenuStates.GAMEOVER_BACK);
    }

    /// <summary>
    /// Resets and shows the score before the panel closes, so the new countdown starts from it.
    /// </summary>
    IEnumerator GameOverRetryButtonAction()
    {
        yield return null;
        gameManager.SendMessage("ResetScoreForNewGame");
        UpdateScore();
        StopCoroutine("ShowRevivalTimer");
        EnableGameOverResumeAndRevival();
        UndoPauseAction(MenuStates.GAMEOVER_RETRY);
    }

    /// <summary>
    /// Stops the revival countdown and plays the Unity ad. This handler does not close the panel;
    /// GameOverAdFinishedShowing acts on whether the ad was watched.
    /// </summary>
    IEnumerator GameOverResumeButtonAction()
    {
        yield return null;
        StopCoroutine("ShowRevivalTimer");
        adsManager.GetComponent<AdsManager>().ShowUnityAds();
    }

    /// <summary>
    /// Waits for the menu to shrink before showing the tutorial.
    /// </summary>
    IEnumerator TutorialButtonAction()
    {
        yield return StartCoroutine("HideMainMenuButtons");
        StartCoroutine("ShowTutorialPanel");
    }

    /// <summary>
    /// Part 1 shows two taps of the hand on the touch circle, 4.5 s apart, then shrinks the
    /// children, moves and turns the hand, swaps the popup sprite and texts for part 2, and bobs
    /// the hand. Child 0 grows last, 2 s later. It is started by name so TutorialBackButtonAction
    /// can stop it midway.
    /// </summary>
    IEnumerator ShowTutorialPanel()
    {
        yield return null;
        tutorialPanel.SetActive(true);
        for (int i = 1; i < tutorialPanel.transform.childCount; i++)
        {
            iTween.ScaleTo(tutorialPanel.transform.GetChild(i).gameObject, new Vector3(1f, 1f, 1f), 1f);
        }
        yield return new WaitForSeconds(1f);
        GameObject touchCircle = tutorialPanel.transform.FindChild("4.TouchCircle-Image").gameObject;
        GameObject hand = tutorialPanel.transform.FindChild("5.Hand-Image").gameObject;
        // Refreshes handStartPos from where the hand sits now; MoveHandToTap and the back button
        // return the hand there.
        handStartPos = hand.transform.position;
        yield return StartCoroutine(MoveHandToTap(touchCircle, hand, handStartPos));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(MoveHandToTap(touchCircle, hand, handStartPos));
        yield return new WaitForSeconds(1f);

        for (int i = 1; i < tutorialPanel.transform.childCount; i++)
        {
            iTween.ScaleTo(tutorialPanel.transform.GetChild(i).gameObject, new Vector3(0f, 0f, 0f), 1f);
        }
        yield return new WaitForSeconds(1f);
        Vector3 enemyPos = tutorialPanel.transform.FindChild("7.EnemyPosition").position;
        hand.transform.position = enemyPos;
        // Rotated 165 degrees for part 2, in the frame that the part-2 sprite goes in.
        // TutorialBackButtonAction rotates it back by -165 when it finds that sprite.
        hand.transform.Rotate(new Vector3(0f, 0f, 165f));
        GameObject popup = tutorialPanel.transform.FindChild("2.Popup-Image").gameObject;
        GameObject header = tutorialPanel.transform.FindChild("3.Header-Text").gameObject;
        GameObject description = tutorialPanel.transform.FindChild("6.Description-Text").gameObject;
        popup.GetComponent<Image>().sprite = tutorialPart2Sprite;
        header.GetComponent<Text>().text = "TUTORIAL(2/2)";
        description.GetComponent<Text>().text = "or they will break";
        for (int i = 1; i < tutorialPanel.transform.childCount; i++)
        {
            iTween.ScaleTo(tutorialPanel.transform.GetChild(i).gameObject, new Vector3(1f, 1f, 1f), 1f);
        }
        StartCoroutine("MoveHandUpAndDown", hand);

        yield return new WaitForSeconds(2f);
        iTween.ScaleTo(tutorialPanel.transform.GetChild(0).gameObject, new Vector3(1f, 1f, 1f), 1f);
    }

    /// <summary>
    /// Moves the hand down and up by 15 units twice, one second each, for a net offset of zero if
    /// it runs to the end. The tweens are named so the back button can stop them with
    /// iTween.StopByName.
    /// </summary>
    IEnumerator MoveHandUpAndDown(GameObject hand)
    {
        iTween.MoveBy(hand, iTween.Hash("y", -15, "time", 1f, "name", "MoveHandDown"));
        yield return new WaitForSeconds(1f);
        iTween.MoveBy(hand, iTween.Hash("y", 15, "time", 1f, "name", "MoveHandUp"));
        yield return new WaitForSeconds(1f);
        iTween.MoveBy(hand, iTween.Hash("y", -15, "time", 1f, "name", "MoveHandDown"));
        yield return new WaitForSeconds(1f);
        iTween.MoveBy(hand, iTween.Hash("y", 15, "time", 1f, "name", "MoveHandUp"));
        yield return new WaitForSeconds(1f); 
    }
    /// <summary>
    /// One tap lasting 3.5 s: slides the hand until its x is 15 units right of the circle, squeezes
    /// it to 0.9 while the circle shows for 0.5 s, restores its size, waits 2 s and snaps x back to
    /// handStartPos. Only x moves, so y and z stay where they were.
    /// </summary>
    IEnumerator MoveHandToTap(GameObject touchCircle, GameObject hand, Vector3 handStartPos)
    {
        iTween.MoveTo(hand, iTween.Hash("x", touchCircle.transform.position.x + 15f, "time", 1f));        
        yield return new WaitForSeconds(1f);
        iTween.ScaleTo(hand, iTween.Hash("x", 0.9f, "y", 0.9f, "time", 0.25f));
        touchCircle.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        touchCircle.SetActive(false);
        iTween.ScaleTo(hand, iTween.Hash("x", 1f, "y", 1f, "time", 0.25f));
        yield return new WaitForSeconds(2f);
        iTween.MoveTo(hand, iTween.Hash("x", handStartPos.x, "time", 0f));
    }

    /// <summary>
    /// Stops the tutorial coroutine, the hand bobbing and its named tweens, then shrinks every
    /// child, child 0 included, over 1 s. The hand, popup sprite and texts are then returned to
    /// their part-1 state before the panel closes and the menu comes back.
    /// </summary>
    IEnumerator TutorialBackButtonAction()
    {
        GameObject hand = tutorialPanel.transform.FindChild("5.Hand-Image").gameObject;
        GameObject popup = tutorialPanel.transform.FindChild("2.Popup-Image").gameObject;
        GameObject header = tutorialPanel.transform.FindChild("3.Header-Text").gameObject;
        GameObject description = tutorialPanel.transform.FindChild("6.Description-Text").gameObject;
        StopCoroutine("ShowTutorialPanel");
        StopCoroutine("MoveHandUpAndDown");
        iTween.StopByName("MoveHandDown");
        iTween.StopByName("MoveHandUp");
        for (int i = 0; i < tutorialPanel.transform.childCount; i++)
        {
            iTween.ScaleTo(tutorialPanel.transform.GetChild(i).gameObject, new Vector3(0f, 0f, 0f), 1f);
        }
        yield return new WaitForSeconds(1f);
        hand.transform.position = handStartPos;
        if (popup.GetComponent<Image>().sprite == tutorialPart2Sprite)
            hand.transform.Rotate(new Vector3(0f, 0f, -165f));
        popup.GetComponent<Image>().sprite = tutorialPart1Sprite;
        header.GetComponent<Text>().text = "TUTORIAL(1/2)";
        description.GetComponent<Text>().text = "tap to break";
        tutorialPanel.SetActive(false);
        StartCoroutine("ShowMainMenuButtons");
    }

    /// <summary>
    /// Shows the in-game hint with a 1.5 s shake, or hides it.
    /// </summary>
    public void ShowTutorialText(bool shouldShow)
    {
        if (shouldShow)
        {
            tutorialText.SetActive(true);
            iTween.ShakePosition(tutorialText, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
        }
        else
        {
            tutorialText.SetActive(false);
        }
    }



    /// <summary>
    /// The button passed in picks the mode: a name starting with 1.Play means classic, any other
    /// name arcade. The flag is set on GameManager before PlayButtonAction starts the new game.
    /// </summary>
    public void PlayButtonPressed(GameObject button)
    {
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);
        if (button.name.StartsWith("1.Play"))
        {
            Debug.Log("..CLASSIC MODE..");
            gameManager.GetComponent<GameManager>().isArcadeMode = false;
        }
        else
        {
            Debug.Log("..ARCADE MODE..");
            gameManager.GetComponent<GameManager>().isArcadeMode = true;
        }
        StartCoroutine("PlayButtonAction");
    }

    public void LeaderboardPressed()
    {
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);
        leaderboardManager.GetComponent<LeaderboardManager>().ShowLeaderboard();
    }

    public void MoreGamesPressed()
    {
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);
        adsManager.GetComponent<AdsManager>().ShowMoreGames();       
    }

    /// <summary>
    /// The press sound is played before the mute message is sent.
    /// </summary>
    public void MusicPressed()
    {
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);
        soundManager.SendMessage("MuteSound");
    }

    public void RestorePressed()
    {
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);        
        iAPManager.GetComponent<IAPManager>().RestoreIAP();
    }

    public void TutorialPressed()
    {
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);
        StartCoroutine("TutorialButtonAction");
    }

    public void TutorialBackPressed()
    {
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);
        StartCoroutine("TutorialBackButtonAction");
    }

    /// <summary>
    /// Pausing is allowed only outside game over and countdowns, once the showTutorial pref reads
    /// 1, and while no arcade tutorial is open. The same button resumes when the game is already
    /// paused.
    /// </summary>
    public void PauseButtonPressed()
    {
        if (!isGameOver && !isGameStartTextShowing && PlayerPrefs.GetInt(SharedData.showTutorial, 0) == 1 && !gameManager.GetComponent<GameManager>().arcadeTutorialActive)
        {
            soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);
            if (!isGamePaused)
            {
                isGamePaused = true;
                StartCoroutine("PauseButtonAction");
            }
            else
            {
                PauseResumeButtonPressed();
            }
        }
    }

    /// <summary>
    /// Hides the daily reward image and, unless ads were removed, the banner that PlayButtonAction
    /// showed, since this path returns to the menu.
    /// </summary>
    public void PauseBackButtonPressed()
    {
        if (isGamePaused)
        {
            soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);
            DailyRewardImage.SetActive(false);
            if (PlayerPrefs.GetInt(SharedData.removeAds, 0) == 0)
            {
                adsManager.GetComponent<AdsManager>().HideAdmobBannaer();
            }
            isGamePaused = false;
            StartCoroutine("PauseBackButtonAction");
        }
    }

    /// <summary>
    /// Hides the reward image and clears isGamePaused before the retry starts, so more pause-panel
    /// presses are ignored.
    /// </summary>
    public void PauseRetryButtonPressed()
    {
        if (isGamePaused)
        {
            soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);
            DailyRewardImage.SetActive(false);
            isGamePaused = false;
            StartCoroutine("PauseRetryButtonAction");
        }
    }

    public void PauseResumeButtonPressed()
    {
        if (isGamePaused)
        {
            soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);
            isGamePaused = false;
            StartCoroutine("PauseResumeButtonAction");
        }
    }

    /// <summary>
    /// Hides the banner as the pause back button does and resets the revival flags, so the next run
    /// may offer a revival again.
    /// </summary>
    public void GameOverBackButtonPressed()
    {
        if (isGameOver)
        {
            soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);
            if (PlayerPrefs.GetInt(SharedData.removeAds, 0) == 0)
            {
                adsManager.GetComponent<AdsManager>().HideAdmobBannaer();
            }
            isGameOver = false;
            showRevival = true;
            resumeAfterRevival = false;
            StartCoroutine("GameOverBackButtonAction");
        }
    }

    /// <summary>
    /// Resets the revival flags so the next run can offer a revival again; the banner stays up for
    /// the new round.
    /// </summary>
    public void GameOverRetryButtonPressed()
    {
        if (isGameOver)
        {
            soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);
            isGameOver = false;
            showRevival = true;
            resumeAfterRevival = false;
            StartCoroutine("GameOverRetryButtonAction");
        }
    }

    /// <summary>
    /// Clears showRevival so no second revival is offered until back or retry; resumeAfterRevival
    /// is set only once the ad reports it was watched.
    /// </summary>
    public void GameOverResumeOrRevivalButtonPressed()
    {
        if (isGameOver)
        {
            soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);
            isGameOver = false;
            showRevival = false;
            StartCoroutine("GameOverResumeButtonAction");
        }
    }

    /// <summary>
    /// Public so a UI button can pass its own panel; closing takes about 2 s.
    /// </summary>
    public void FacebookAndRateUsBackButtonPressed(GameObject panel)
    {
        StartCoroutine(CloseFacebookOrRateUsPanel(panel));
    }

    /// <summary>
    /// Reverse of the opening: the children after the first shrink over 1 s, then the first child,
    /// then the panel is deactivated. It uses scaled time, which is 1 on the menu.
    /// </summary>
    private IEnumerator CloseFacebookOrRateUsPanel(GameObject panel)
    {
        for (int i = 1; i < panel.transform.childCount; i++)
        {
            iTween.ScaleTo(panel.transform.GetChild(i).gameObject, new Vector3(0f, 0f, 0f), 1.0f);
        }
        yield return new WaitForSeconds(1f);
        iTween.ScaleTo(panel.transform.GetChild(0).gameObject, new Vector3(0f, 0f, 0f), 1.0f);
        yield return new WaitForSeconds(1f);
        panel.SetActive(false);
    }

    public void ShareOnFacebookPressed()
    {
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);
        fbManager.GetComponent<FBManager>().ShareFacebook();
    }

    /// <summary>
    /// Setting rateUsPressed stops ShowMainMenuButtons from choosing the rate-us panel again; the
    /// share panel is offered instead.
    /// </summary>
    public void RateUsPressed()
    {
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);
        rateUsManager.GetComponent<RateUsmanager>().OpenRateUS();
        PlayerPrefs.SetInt(SharedData.rateUsPressed, 1);
    }

    public void NoAdsPressed()
    {
        soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.BUTTON_PRESS);
        iAPManager.GetComponent<IAPManager>().BuyIAP(IAPManager.IAPType.REMOVE_ADS);
    }

    public void ShowArcadeTutorialImage()
    {
        arcadeTutorialImage.SetActive(true);
        iTween.ScaleTo(arcadeTutorialImage, new Vector3(1f, 1f, 1f), 1f);
    }

    /// <summary>
    /// Saves that the arcade tutorial was seen, clears arcadeTutorialActive so pausing is allowed
    /// again, and starts the game.
    /// </summary>
    public void CloseArcadeTutorial()
    {
        iTween.ScaleTo(arcadeTutorialImage, new Vector3(0f, 0f, 0f), 1f);
        arcadeTutorialImage.SetActive(false);
        PlayerPrefs.SetInt(SharedData.showArcadeTutorial, 1);
        gameManager.GetComponent<GameManager>().arcadeTutorialActive = false;
        gameManager.SendMessage("StartGame");
    }
    /// <summary>
    /// Cancels a pending level-up message; text already on screen is left as it is.
    /// </summary>
    public void StopLevelUpTextsCoRoutine()
    {
        if (levelUpTextCoroutine != null)
        {
            StopCoroutine(levelUpTextCoroutine);
        }
    }
}
