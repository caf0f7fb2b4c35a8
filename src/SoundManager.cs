/*
 * Plays looping background music and one-shot effects through the single AudioSource on this
 * GameObject, and keeps a mute setting. Tracks and effects are picked from inspector-assigned
 * clips by enum. Mute sets that source's volume to 0 or 1, so it silences music and effects
 * together. The state is saved in PlayerPrefs under SharedData.soundMute, and the sound button's
 * sprite is swapped to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour {

	public AudioClip attackCandy;

	public AudioClip buttonPress;

	public AudioClip candyBreak;

	public AudioClip candyHit;

	public AudioClip gamePlay;

	public AudioClip mainMenu;

	public AudioClip timer;
    
    public AudioClip seenCandy;

    public AudioClip splashScreen;

	public AudioClip rewardpopup;

	public AudioClip success;

	public AudioClip cactiCandy;

	public AudioClip freezeCandy;

	public AudioClip timerCandy;

	public GameObject soundButton;

	public Sprite soundImageNormal;

	public Sprite soundImageMute;

    public enum BackgroundMusicType {
		MAIN_MENU,
		GAMEPLAY,
        SPLASH_SCREEN,
	};

	public enum EffectSoundType {
		ATTACK_CANDY,
		BUTTON_PRESS,
		CANDY_BREAK,
		CANDY_HIT,
        TIMER,
        SEEN_CANDY,
		REWARDPoPUP,
		SUCCESS,
		CACTUS,
		FREEZE,
		TIMERCANDY
	};

	/// <summary>
	/// Resets the volume to 1 each time this starts, so CheckUserSoundSettings must run after it or
	/// a saved mute is lost.
	/// </summary>
	void Start () {
		GetComponent<AudioSource>().volume = 1;
		
	}

	/// <summary>
	/// Only applies a saved mute; when the stored value is 0 or absent it leaves the volume and
	/// sprite unchanged.
	/// </summary>
	public  void CheckUserSoundSettings(){
	
		if (PlayerPrefs.GetInt(SharedData.soundMute,0)==1) {
		
			GetComponent<AudioSource>().volume = 0;

			soundButton.GetComponent<Image>().sprite = soundImageMute;
		}
	}


	void Update () {
	
	}

	/// <summary>
	/// Called by name through SendMessage from SplashControllerScript, so renaming it breaks that
	/// call. An unmatched type keeps whatever clip was already assigned, and that clip is replayed.
	/// </summary>
	void PlayBackgroundMusic (BackgroundMusicType type) {

		StopBackgroundMusic();
		switch (type) {

		case BackgroundMusicType.MAIN_MENU:
			GetComponent<AudioSource>().clip = mainMenu;
			break;
		case BackgroundMusicType.GAMEPLAY:
			GetComponent<AudioSource>().clip = gamePlay;
			break;
		case BackgroundMusicType.SPLASH_SCREEN:
			GetComponent<AudioSource>().clip = splashScreen;
			break;
		default:
			break;
		}

		this.GetComponent<AudioSource>().loop = true;
		GetComponent<AudioSource>().Play();
	}

	void StopBackgroundMusic () {
		GetComponent<AudioSource>().Stop();
	}

	/// <summary>
	/// PlayOneShot scales by the source volume, so the first four effects play at half of it, the
	/// rest at full, and a volume of 0 silences them all.
	/// </summary>
	public void PlayEffect (EffectSoundType type) {
		switch (type) {
		case EffectSoundType.ATTACK_CANDY:
			GetComponent<AudioSource>().PlayOneShot(attackCandy,0.5f);

			break;
		case EffectSoundType.BUTTON_PRESS:
			GetComponent<AudioSource>().PlayOneShot(buttonPress,0.5f);
			break;
		case EffectSoundType.CANDY_BREAK:
			GetComponent<AudioSource>().PlayOneShot(candyBreak,0.5f);
			break;
		case EffectSoundType.CANDY_HIT:
			GetComponent<AudioSource>().PlayOneShot(candyHit,0.5f);
			break;
        case EffectSoundType.TIMER:
            GetComponent<AudioSource>().PlayOneShot(timer, 1);
            break;
        case EffectSoundType.SEEN_CANDY:
            GetComponent<AudioSource>().PlayOneShot(seenCandy, 1);
           break;
		case EffectSoundType.REWARDPoPUP:
			GetComponent<AudioSource>().PlayOneShot(rewardpopup, 1);
			break;
		case EffectSoundType.SUCCESS:
			GetComponent<AudioSource>().PlayOneShot(success, 1);
			break;
		case EffectSoundType.CACTUS:
			GetComponent<AudioSource>().PlayOneShot(cactiCandy, 1);
			break;
		case EffectSoundType.FREEZE:
			GetComponent<AudioSource>().PlayOneShot(freezeCandy, 1);
			break;
		case EffectSoundType.TIMERCANDY:
			GetComponent<AudioSource>().PlayOneShot(timerCandy, 1);
			break;
		default:
			break;
		}
	}

	public void MuteSound(){

		// Only an exact volume of 1 counts as unmuted; any other value, such as 0.5, is treated as
		// muted and set back to 1.
		if (GetComponent<AudioSource>().volume == 1) {
		
			GetComponent<AudioSource>().volume = 0;

			soundButton.GetComponent<Image>().sprite = soundImageMute;
			PlayerPrefs.SetInt(SharedData.soundMute,1);
		} else {
		

			GetComponent<AudioSource> ().volume = 1;

			soundButton.GetComponent<Image> ().sprite = soundImageNormal;
			PlayerPrefs.SetInt (SharedData.soundMute, 0);
		}
	}


}
