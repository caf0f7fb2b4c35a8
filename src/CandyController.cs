/*
 * Handles one falling candy. It falls at a fixed speed with gravity off, and while the mouse is
 * over it, it reports to the GameManager. When it hits a Platform it stops, plays a sound and asks
 * the GameManager to alert characters. CharacterController sends BreakCandy by name to show the
 * broken state. FreezeCandy and HideAndDestroy stop the candy or shrink it away before
 * DestroyCandy removes it. Objects named with the SpecialCandy prefix skip the platform alert and
 * the freeze, and are destroyed half a second after any collision.
 */
using UnityEngine;
using System.Collections;

public class CandyController : MonoBehaviour {
	public Sprite brokenCandy;
	public Sprite freezeCandy;

	private GameObject gameManager;
	private GameObject soundManager;

	private void Start () {
	    gameManager = GameObject.FindGameObjectWithTag ("GameManager");
	    soundManager = GameObject.FindGameObjectWithTag ("SoundManager");

		// With gravity at zero the speed stays at the 5 units per second set next, instead of
		// speeding up as it falls.
		GetComponent<Rigidbody2D> ().gravityScale = 0;
		GetComponent<Rigidbody2D> ().velocity = new Vector2(0, -5);
	}

	private void Update () {
	}

	private void OnMouseOver() {
		if(gameObject != null)
			gameManager.GetComponent<GameManager> ().GameObjectTouched (this.gameObject);
	}

	private void BreakCandy() {
		// Removing the body ends all physics motion, so the broken candy stays where it landed.
		Destroy (GetComponent<Rigidbody2D> ());
		soundManager.SendMessage ("PlayEffect", SoundManager.EffectSoundType.CANDY_BREAK);

		Debug.Log ("*** BREAK ***");

        	transform.GetComponent<SpriteRenderer>().sprite = brokenCandy;
        	transform.localScale = new Vector3 (0.075f, 0.075f, 0.075f);
		transform.position = new Vector3 (transform.position.x, transform.position.y + 0.15f, transform.position.z);
	}

	private void OnCollisionEnter2D(Collision2D coll) {
	 	// Special candies never take this branch, even on a Platform, so they never stop or alert
	 	// characters.
	 	if (coll.gameObject.tag == "Platform" && !gameObject.name.StartsWith ("SpecialCandy")) {
			soundManager.SendMessage ("PlayEffect", SoundManager.EffectSoundType.SEEN_CANDY);
			GetComponent<Rigidbody2D> ().velocity = new Vector2 (0, 0);
	 		gameManager.SendMessage ("AlertCharacters", gameObject);
	 	}
		else if (gameObject.name.StartsWith ("SpecialCandy")) {
			Debug.Log ("Special Candy Dropped");
			StartCoroutine (DestroySpecialCandy());
		}
	}

	private IEnumerator DestroySpecialCandy() {
		yield return new WaitForSeconds (0.5f);
		DestroyCandy();
	}

	private void HideAndDestroy() {
		// Shrinks to zero over 0.5 seconds, and iTween then calls DestroyCandy on this same object
		// to remove it.
		if (gameObject != null)
			iTween.ScaleTo (gameObject, iTween.Hash ("scale", new Vector3 (0, 0, 0), "time", 0.5f, "oncompletetarget", gameObject, "oncomplete", "DestroyCandy"));
	}

	private void DestroyCandy() {
		Destroy (this.gameObject);
	}

	private void FreezeCandy () {
		// Special candies keep falling and keep their sprite.
		if (!gameObject.name.StartsWith ("SpecialCandy")) {
			GetComponent<Rigidbody2D> ().velocity = new Vector2 (0, 0);
			transform.GetComponent<SpriteRenderer> ().sprite = freezeCandy;
		}
	}
}
