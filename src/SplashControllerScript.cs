/*
 * Runs a timed splash sequence on wake: the fade panel clears over one second, holds for two, then
 * darkens over one. After that the splash music stops, the splash screen is hidden, and the panel
 * clears again before ActivateScene is called. Update drives the fades from the two flags the
 * coroutines set, and cycles the logo frames.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class SplashControllerScript : MonoBehaviour {

	public GameObject splashScreen;

	public Image logoImage;

	public Sprite[] logoFrames;

	private float fps = 15.0f;

	private bool shouldFadeOut, shouldFadeIn;

	public GameObject soundManager;

	public GameObject fadePanel;

	AsyncOperation async;

	private void Awake () {
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		ShowSplashScreen ();
	}

	void ShowSplashScreen () {
		shouldFadeOut = true;
		shouldFadeIn = false;

		soundManager.SendMessage ("PlayBackgroundMusic", SoundManager.BackgroundMusicType.SPLASH_SCREEN);
        StartCoroutine ("FadeOutSplashPanel");
	}

	IEnumerator FadeOutSplashPanel () {
		yield return new WaitForSeconds (1f);
        shouldFadeOut = false;

        yield return new WaitForSeconds (2f);
        shouldFadeIn = true;

        yield return new WaitForSeconds (1f);
        shouldFadeIn = false;

        StopCoroutine ("FadeOutSplashPanel");

        soundManager.SendMessage ("StopBackgroundMusic");

        splashScreen.SetActive (false);

		shouldFadeOut = true;

		StartCoroutine ("FadeOutMenuPanel");

		StartCoroutine ("load");
	}

	IEnumerator FadeOutMenuPanel () {
		yield return new WaitForSeconds (1f);
        shouldFadeOut = false;

        ActivateScene();
    }

    void RunFadingAnimation () {
		if (shouldFadeOut) {
			// Alpha changes by Time.deltaTime each frame, about 1 per second, so each one-second
			// flag window moves the panel roughly between opaque and clear.
			fadePanel.GetComponent<Image>().color = new Color(0, 0, 0, fadePanel.GetComponent<Image>().color.a - Time.deltaTime);
		} else if (shouldFadeIn) {
			fadePanel.GetComponent<Image>().color = new Color(0, 0, 0, fadePanel.GetComponent<Image>().color.a + Time.deltaTime);
		}
	}

	void RunLogoAnimation () {
		// At 15 frames per second, Time.time 2.0 with 10 frames gives (int)30 % 10 = 0; logoFrames
		// needs at least one entry.
		int index = (int) (Time.time * fps) % logoFrames.Length;

		logoImage.sprite = logoFrames [index];
	}

	void Update () {
		RunFadingAnimation ();

		RunLogoAnimation ();
	}

    IEnumerator load()
    {
        yield return null;
    }

    public void ActivateScene()
    {
    }
}
