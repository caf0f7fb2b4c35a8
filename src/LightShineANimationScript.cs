/*
 * Loops a UI Image through the frames sprites, one every 0.15 seconds, restarting at the first
 * after the last; with no frames, nothing starts.
 */
using UnityEngine;
using System.Collections;

public class LightShineANimationScript : MonoBehaviour {

	public Sprite[] frames;

	// Use this for initialization
	void OnEnable () {
		if(frames.Length > 0)
			StartCoroutine(ShowAnim());
	}
	
	IEnumerator ShowAnim(){
		for(int i = 0; i < frames.Length; i++){
			GetComponent<UnityEngine.UI.Image>().sprite = frames[i];
			yield return new WaitForSeconds(0.15f);
		}
		StopCoroutine(ShowAnim());
		StartCoroutine(ShowAnim());
	}
}
