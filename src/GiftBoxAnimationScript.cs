using UnityEngine;
using System.Collections;

/// <summary>
/// Daily gift box. One tap picks a reward, stores it in PlayerPrefs and shows the in-game reward
/// icon.
/// </summary>
public class GiftBoxAnimationScript : MonoBehaviour {

	private bool clicked;
	public Sprite[] animFrames;
	
	public GameObject RewardText, RewardImage;
	private GameObject menuManager;
	
	public Sprite BestScore;
	public Sprite Life;
	public Sprite RandomScore;
	
	public GameObject DailyRewardImageInGamePlay;

	// Use this for initialization
	void OnEnable () {
		menuManager = GameObject.FindGameObjectWithTag("MenuManager");
		clicked = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(!clicked){
			// keep shaking the gift box, to attract user's attention
			iTween.ShakePosition(this.gameObject, new Vector3(1.5f,1.5f,0f), 2f);
		}
	}
	
	// When the player hits the gift box.
	public void GetReward(){
		// A box that is already open gives no second reward.
		if(clicked){
			return;
		}
		// Marks the box as clicked, which stops the attention shake in Update.
		clicked = true;
		int scoreReward = 0;
		// randomly choose the reward tier
		int rewardTier = Random.Range (0,6);
		if(rewardTier==0){
			Debug.Log ("***LIFE***");
			scoreReward = 0;
			RewardText.GetComponent<UnityEngine.UI.Text>().text = "1 extra life";
			RewardImage.GetComponent<UnityEngine.UI.Image>().sprite = Life;
			DailyRewardImageInGamePlay.GetComponent<UnityEngine.UI.Image>().sprite = Life;
			
			DailyRewardImageInGamePlay.SetActive(true);
			PlayerPrefs.SetInt(SharedData.rewardLife, 1);
			PlayerPrefs.SetInt(SharedData.rewardScore,0);
		}else if(rewardTier==1){
			Debug.Log ("***BEST SCORE***");
			scoreReward = PlayerPrefs.GetInt(SharedData.bestScore,0);
			RewardText.GetComponent<UnityEngine.UI.Text>().text = "Start from best score";
			RewardImage.GetComponent<UnityEngine.UI.Image>().sprite = BestScore;
			DailyRewardImageInGamePlay.GetComponent<UnityEngine.UI.Image>().sprite = BestScore;
			
			DailyRewardImageInGamePlay.SetActive(true);
			PlayerPrefs.SetInt(SharedData.rewardLife, 0);
			PlayerPrefs.SetInt(SharedData.rewardScore,scoreReward);
		}else{
			Debug.Log ("***RANDOM***");
			int scoreTier = Random.Range(0,3);
			if(scoreTier == 0){
				// Random.Range with int bounds excludes the upper bound, so scores are 31–50 (1/3
				// of the time) or 10–30.
				scoreReward = Random.Range(31,51);
			}else{
				scoreReward = Random.Range(10,31);
			}
			RewardText.GetComponent<UnityEngine.UI.Text>().text = "Start from "+scoreReward.ToString();
			RewardImage.GetComponent<UnityEngine.UI.Image>().sprite = RandomScore;
			DailyRewardImageInGamePlay.GetComponent<UnityEngine.UI.Image>().sprite = RandomScore;
			
			DailyRewardImageInGamePlay.SetActive(true);
			PlayerPrefs.SetInt(SharedData.rewardLife, 0);
			PlayerPrefs.SetInt(SharedData.rewardScore,scoreReward);
		}
		
		// Update the score text, since the player just got a reward
		menuManager.SendMessage("UpdateScore");
		
		// Update the status of lifereward and scorereward on the sever
		menuManager.GetComponent<MenuManager>().UpdateStatusOnServer();
		StartCoroutine(ShowBlastAnimation());
	}
	IEnumerator ShowBlastAnimation(){
		int count = 0;
		while(count < animFrames.Length){
			yield return new WaitForSeconds(0.075f);
			GetComponent<UnityEngine.UI.Image>().sprite = animFrames[count];
			count ++;
		}
		GetComponent<UnityEngine.UI.Image>().enabled = false;
		RewardText.SetActive(true);
		RewardImage.SetActive(true);
		yield return new WaitForSeconds(1f);
		// Hides the parent panel, which holds the box and the reward display together.
		gameObject.transform.parent.gameObject.SetActive(false);
	}
}
