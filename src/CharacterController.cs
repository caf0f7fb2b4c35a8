/*
 * Runs one character through a loop of idle, alert, run, jump and crush, using named coroutines
 * and iTween tweens on the same GameObject. InitCharacter takes a numeric ID from the object's
 * name, saves the starting sprite and position, and starts a repeating bob after a short random
 * delay. SeenCandy switches to an exclamation sprite and then runs toward the candy while a wobble
 * loop plays. Update watches the height, and once the character drops to a threshold set per ID it
 * starts the jump. The jump breaks the candy and, two seconds later, asks the MenuManager for the
 * game-over menu. ResetPosition undoes all of this and restarts the bob.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class CharacterController : MonoBehaviour {
	public Sprite exclamationSprite;
	public Transform jumpPosition;
	public Sprite[] jumpSprites;

	private GameObject candy;
	private bool isHuntingAnim;
	private bool reachedJumpPosition;
	private bool hasCharacterSeenCandy;
	private string characterNumber;
	private int characterID;
	private Sprite originalSprite;
	private Vector3 originalPosition;
	private GameObject menuManager;
	private GameObject soundManager;

	private void Start () {
		menuManager = GameObject.FindGameObjectWithTag ("MenuManager");
		soundManager = GameObject.FindGameObjectWithTag ("SoundManager");
	}

	private void InitCharacter() {
		isHuntingAnim = true;
		reachedJumpPosition = false;
		hasCharacterSeenCandy = false;
		// Takes the first run of digits in the name, so "Character2" gives 2. A name with no
		// digits gives an empty string, and int.Parse then throws.
		characterNumber = Regex.Match (transform.name, @"\d+").Value;
		characterID = int.Parse (characterNumber);
		originalSprite = transform.GetComponent<SpriteRenderer> ().sprite;
		originalPosition = transform.position;
		StartCoroutine ("RandomlyStartHuntingAnimation");
	}

	private IEnumerator RandomlyStartHuntingAnimation () {
		// The integer overload of Random.Range excludes the maximum, so the delay is 0 or 1
		// second.
		int delay = Random.Range (0, 2);
		yield return new WaitForSeconds (delay);

		StartCoroutine ("PlayHuntingAnimation");
		StopCoroutine ("RandomlyStartHuntingAnimation");
	}

	private void SeenCandy(GameObject droppedCandy) {
		// Later alerts are ignored until ResetPosition clears this flag.
		if (!hasCharacterSeenCandy) {
			hasCharacterSeenCandy = true;
			isHuntingAnim = false;
			candy = droppedCandy;
			iTween.Stop(gameObject);

			StopCoroutine ("PlayHuntingAnimation");
			transform.position = new Vector3 (originalPosition.x, originalPosition.y + 0.35f, originalPosition.z);
			transform.GetComponent<SpriteRenderer> ().sprite = exclamationSprite;
			StartCoroutine ("PlayRunAnimation", candy);
		}
	}

	private void Update () {
		// The threshold above jumpPosition depends on the ID: 0.1 for 1, 0.25 for 2 and 0.35 for
		// 3. If jumpPosition is at y -2, character 2 jumps once y is at or below -1.75. Setting
		// reachedJumpPosition makes the jump fire once and ends the walk loop on its next pass.
		// Any other ID never jumps.
		if (!reachedJumpPosition && characterID == 1 && hasCharacterSeenCandy) {
			if(transform.position.y <= jumpPosition.transform.position.y + 0.1f) {
				reachedJumpPosition = true;
				iTween.Stop(gameObject);
				StartCoroutine ("PlayJumpAnimation");
			}
		}
		else if (!reachedJumpPosition && characterID == 2 && hasCharacterSeenCandy) {
			if(transform.position.y <= jumpPosition.transform.position.y + 0.25f) {
				reachedJumpPosition = true;
				iTween.Stop(gameObject);
				StartCoroutine ("PlayJumpAnimation");
			}
		}
		else if (!reachedJumpPosition && characterID == 3 && hasCharacterSeenCandy) {
			if(transform.position.y <= jumpPosition.transform.position.y + 0.35f) {
				reachedJumpPosition = true;
				iTween.Stop(gameObject);
				StartCoroutine ("PlayJumpAnimation");
			}
		}
	}

	/// <summary>
	/// Characters 2 and 3 bob 0.5 down and back up, and the others bob 0.25. Each tween lasts 3.5
	/// seconds and is timed against the waits, so one cycle takes about 7 seconds. Each target
	/// comes from the position when that tween starts.
	/// </summary>
	private IEnumerator PlayHuntingAnimation () {
		if (isHuntingAnim) {
			if (characterID == 2 || characterID == 3) {
				yield return new WaitForSeconds (3.5f);
				iTween.MoveTo (gameObject, iTween.Hash ("y",transform.position.y - 0.5f, "time", 3.5f));
				yield return new WaitForSeconds (3.5f);
				iTween.MoveTo (gameObject, iTween.Hash ("y", transform.position.y + 0.5f, "time", 3.5f));
			} else {
				yield return new WaitForSeconds (3.5f);
				iTween.MoveTo (gameObject, iTween.Hash ("y", transform.position.y - 0.25f, "time", 3.5f));
				yield return new WaitForSeconds (3.5f);
				iTween.MoveTo (gameObject, iTween.Hash ("y", transform.position.y + 0.25f, "time", 3.5f));
			}

			// Loops by starting a fresh copy of itself. isHuntingAnim is checked only at the top
			// of each pass.
			StopCoroutine ("PlayHuntingAnimation");
			StartCoroutine ("PlayHuntingAnimation");
		} else {
			StopCoroutine ("PlayHuntingAnimation");
		}
	}

	/// <summary>
	/// After the one-second alert, shows the first child and draws at sorting order 2. It then
	/// tweens over 20 seconds to 0.5 above the candy. Update stops this tween early when the jump
	/// threshold is reached.
	/// </summary>
	private IEnumerator PlayRunAnimation (GameObject candy) {
		yield return new WaitForSeconds (1.0f);
		transform.GetChild (0).gameObject.SetActive (true);
		transform.GetComponent<SpriteRenderer> ().sprite = originalSprite;
		transform.GetComponent<SpriteRenderer> ().sortingOrder = 2;

		iTween.MoveTo(gameObject, iTween.Hash("x", candy.transform.position.x, "y", candy.transform.position.y + 0.5f, "time",20, "name","runningTween"));
		soundManager.SendMessage ("PlayEffect", SoundManager.EffectSoundType.ATTACK_CANDY);
		StartCoroutine ("PlayWalkAnimation");
	}

	private IEnumerator PlayWalkAnimation () {
		if (!reachedJumpPosition) {
			// Each pass grows the scale by 0.005, about 0.025 per second at 0.2 seconds a pass, so
			// the character swells as it approaches. The body tilts +5 and then -5 degrees,
			// returning to zero each pass, and the child turns the opposite way so it stays level.
			transform.localScale = new Vector2 (transform.localScale.x + 0.005f, transform.localScale.y + 0.005f);
			transform.Rotate (new Vector3 (0, 0, 5));
			transform.GetChild (0).Rotate (new Vector3 (0, 0, -5));
			yield return new WaitForSeconds (0.1f);
			transform.Rotate (new Vector3 (0, 0, -5));
			transform.GetChild (0).Rotate (new Vector3 (0, 0, 5));

			transform.Rotate (new Vector3 (0, 0, -5));
			transform.GetChild (0).Rotate (new Vector3 (0, 0, 5));
			yield return new WaitForSeconds (0.1f);
			transform.Rotate (new Vector3 (0, 0, 5));
			transform.GetChild (0).Rotate (new Vector3 (0, 0, -5));
	
			StopCoroutine ("PlayWalkAnimation");
			StartCoroutine ("PlayWalkAnimation");
		} else {
			StopCoroutine ("PlayWalkAnimation");
			transform.Rotate (new Vector3 (0, 0, 0));
		}
	}

	/// <summary>
	/// Shows each jump sprite for 0.05 seconds, so 6 sprites take 0.3 seconds. It then moves to
	/// sorting order 4 so the character draws in front during the 0.25-second leap to 0.75 above
	/// the candy.
	/// </summary>
	private IEnumerator PlayJumpAnimation () {
		for(int i = 0; i < jumpSprites.Length; i++) {
			transform.GetComponent<SpriteRenderer> ().sprite = jumpSprites[i];
			yield return new WaitForSeconds (0.05f);
		}

		StopCoroutine ("PlayJumpAnimation");
		transform.GetComponent<SpriteRenderer> ().sortingOrder = 4;

		iTween.MoveTo(gameObject, iTween.Hash("x", candy.transform.position.x, "y", candy.transform.position.y + 0.75f, "time",0.25f, "name","jumpTween"));
		StartCoroutine ("PlayCrushCandyAnimation");
	}

	private IEnumerator PlayCrushCandyAnimation () {
		// This wait matches the 0.25-second jumpTween, so the candy breaks as the leap lands.
		yield return new WaitForSeconds (0.25f);
		candy.SendMessage ("BreakCandy");
		transform.GetComponent<SpriteRenderer> ().sprite = originalSprite;

		yield return new WaitForSeconds (2f);
		menuManager.SendMessage ("ShowGameOverMenu");
	}

	/// <summary>
	/// Does nothing unless a candy was seen. StopAllCoroutines also cancels a pending game-over
	/// message if the reset comes within the 2-second wait. Resetting the scale to 0.1 removes the
	/// growth from walking.
	/// </summary>
	private void ResetPosition() {
		if (hasCharacterSeenCandy) {
			hasCharacterSeenCandy = false;
			isHuntingAnim = true;
			reachedJumpPosition = false;

			iTween.Stop (gameObject);
			StopAllCoroutines ();
			transform.localScale = new Vector2 (0.1f, 0.1f);
			// The walk loop may have been stopped mid-tilt, so the body and its child are set
			// upright rather than rotated back.
			transform.eulerAngles = new Vector3 (0, 0, 0);
			transform.GetChild (0).eulerAngles = new Vector3 (0, 0, 0);
			transform.GetComponent<SpriteRenderer> ().sortingOrder = 1;
			transform.GetComponent<SpriteRenderer> ().sprite = originalSprite;
			transform.position = originalPosition;
			transform.GetChild (0).gameObject.SetActive (false);

			StartCoroutine ("PlayHuntingAnimation");
		} 
	}
}
