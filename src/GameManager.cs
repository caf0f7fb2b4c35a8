using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

/// <summary>
/// Owns the round loop: spawning, touch handling, tutorials, game over and the one-time daily
/// reward revival. Other scripts reach it through SendMessage and the public members.
/// </summary>
public class GameManager : MonoBehaviour {
	
	public GameObject[] generators;
	public GameObject[] candies;
	public GameObject[] specialCandies;
	public GameObject[] characters;
	public GameObject sprinkles;
	public Sprite[] sprinkleSprites;
	public GameObject[] clouds;

	public GameObject handPrefab, dailyRewardImage;
	
	public bool isArcadeMode;

	//DATA
	private GameObject menuManager;
	private GameObject soundManager;
	private GameObject leaderboardManager;
	private Vector3 sceneDimensions;
	private float timer, startTime, revivalStartTimer, difference;
	private bool isGameOver, isGamePaused;
	private Vector3 cloudsResetPosition;
	private GameObject tutorialHand;
	private bool blockTouchBeforeCandyInPositionForTutorial;

	[HideInInspector] public bool arcadeTutorialActive;
	
	
	void Awake(){
		// Top-right screen corner in world units, so with the camera centred on the origin x is
		// half the visible width.
		sceneDimensions = Camera.main.ScreenToWorldPoint( new Vector3(Screen.width, Screen.height, 0));
		
		Application.targetFrameRate = 60;
		
		// Spreads the four spawners evenly at the centres of four equal columns: -0.75, -0.25,
		// 0.25 and 0.75 of the half-width. Generators past index 3 are left where they are.
		for(int i = 0; i < generators.Length; i++){
			if(i==0){
				generators[i].transform.position=new Vector3(sceneDimensions.x*(-0.75f),generators[i].transform.position.y,generators[i].transform.position.z);
			}
			else if(i==1){
				generators[i].transform.position=new Vector3(sceneDimensions.x*(-0.25f),generators[i].transform.position.y,generators[i].transform.position.z);
			}
			else if(i==2){
				generators[i].transform.position=new Vector3(sceneDimensions.x*(0.25f),generators[i].transform.position.y,generators[i].transform.position.z);
			}
			else if(i==3){
				generators[i].transform.position=new Vector3(sceneDimensions.x*(0.75f),generators[i].transform.position.y,generators[i].transform.position.z);
			}
		}
	}

	// Use this for initialization
	void Start () {
		menuManager = GameObject.FindGameObjectWithTag("MenuManager");
		soundManager = GameObject.FindGameObjectWithTag("SoundManager");
		leaderboardManager = GameObject.FindGameObjectWithTag("LeaderboardManager");
		// The reset position is taken from clouds[1], so clouds needs at least two entries.
		cloudsResetPosition = clouds[1].transform.position;
		// Rewards never carry over a scene load; they are only set again by the gift box.
		PlayerPrefs.SetInt(SharedData.rewardLife,0);
		PlayerPrefs.SetInt(SharedData.rewardScore,0);
		dailyRewardImage.SetActive(false);
		arcadeTutorialActive = false;
	}
	
	
	/// <summary>
	/// This function is called right after the start of the game, when
	/// the player hits the 'play' button.
	/// </summary>
	void StartGame(){
		
		// The spawn interval is startTime - timer, so it starts near 1 second and shrinks as timer
		// grows.
		startTime = 1.0f;
		timer = 0.0001f;
		revivalStartTimer = timer;
		
		isGameOver = false;
		isGamePaused = false;
		
		// showTutorial 0 means the basic tutorial was never finished. The arcade tutorial only
		// runs after it has been finished.
		if(PlayerPrefs.GetInt(SharedData.showTutorial,0) == 0){
			// if this is the first time the game has been played, show a tutorial
			blockTouchBeforeCandyInPositionForTutorial = true;
			StartCoroutine("DropOneCandyAndPause");
		}else if(PlayerPrefs.GetInt(SharedData.showTutorial,0) == 1 && PlayerPrefs.GetInt(SharedData.showArcadeTutorial,0) == 0 && isArcadeMode == true){
			// otherwise if this is the first time the player is starting the arcade game mode, show a tutorial
			blockTouchBeforeCandyInPositionForTutorial = true;
			StartCoroutine(ShowArcadeTutorial());
		}else{
			// if we do not need any tutorial screens, just start
			blockTouchBeforeCandyInPositionForTutorial = false;
			StartCoroutine("CandiesProduction");
		}
		
		
		// if the player has successfully shared the game to facebook, add the equivalent amount of score to their total
		if(PlayerPrefs.GetInt(SharedData.awardedSuccessfulFacebookShare, 0) == 0 && PlayerPrefs.GetInt(SharedData.facebookShareSuccessful, 0) == 1){
			// update the player preference 'awardedSuccessfulFacebookShare' so that we can be sure we don't do this multiple times for the same message
			PlayerPrefs.SetInt(SharedData.awardedSuccessfulFacebookShare, 1);
			
			// get the current game score, and the value their bestScore was at the time they shared the game
			int bestScore = PlayerPrefs.GetInt (SharedData.bestScoreToBeAddedAfterShare, 0);
			int gameScore = PlayerPrefs.GetInt (SharedData.gameScore, 0);
			
			// set the current game score to be the sum of the two
			PlayerPrefs.SetInt(SharedData.gameScore, gameScore + bestScore);
			
			// update the score text so the player sees the difference
			menuManager.SendMessage("UpdateScore");
		}
	}
	
	
	/// <summary>
	/// Advances the game timer each frame while the game is running.
	/// Our style of game has no 'win' condition. 
	/// </summary>
	void Update(){
		if(isGameOver==false && isGamePaused==false){
			// This is per frame, not per second. At 60 fps timer gains 0.015 each second and
			// reaches startTime after about 67 seconds. The interval stays positive only because a
			// round usually ends sooner.
			timer += 0.00025f;
		}
	}
	/// <summary>
	/// Check to see if we just touched a candy, and act accordingly
	/// </summary>
	public void GameObjectTouched(GameObject touchedObject){
		// Touches are ignored during either tutorial's setup, after game over, and while the start
		// text is showing.
		if(!arcadeTutorialActive && 
		   isGameOver==false && 
		   touchedObject != null && 
		   touchedObject.tag == "Candy" && 
		   blockTouchBeforeCandyInPositionForTutorial == false && 
		   menuManager.GetComponent<MenuManager>().isGameStartTextShowing == false){
			
			// if this is the first time the game has been played, and the player has tapped the candy, take down the tutorial
			if(PlayerPrefs.GetInt(SharedData.showTutorial,0) == 0){
				// Finishing the first tutorial calls StartGame again through
				// ResumeGameAfterTutorial. That second pass then takes the arcade-tutorial or
				// normal-production branch.
				PlayerPrefs.SetInt(SharedData.showTutorial, 1);
				iTween.Stop(tutorialHand);
				StopCoroutine(AnimateHand(tutorialHand));
				Destroy (tutorialHand);
				menuManager.GetComponent<MenuManager>().ShowTutorialText(false);
				StartCoroutine("ResumeGameAfterTutorial");
			}

			// Special candies are told apart only by the start of their instance name, so prefab
			// names must keep the SpecialCandy1/SpecialCandy2 prefixes.
			if(touchedObject.name.StartsWith("Special")){
				// if we touched a cactus, do most things related to cactus logic (check if they have a freebie, if not, end the game)
				if(touchedObject.name.StartsWith("SpecialCandy1")){
					StartCoroutine(CactusCandyPressed(touchedObject));
				}
				// if we touched a freeze candy, do most things related to the candy's freeze effect
				else if(touchedObject.name.StartsWith("SpecialCandy2")){
					StartCoroutine(FreezeCandyPressed(touchedObject));
				}else{
					// if we touch a timer candy, simply slow down the timer a bit and destroy the candy
					timer = timer * 0.5f;
					soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.TIMERCANDY);
					Destroy (touchedObject);
				}
			}else{
				// if we clicked a normal candy, play the effect and add to the total game score and update the text.
				soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.CANDY_HIT);
				StartCoroutine ("ShowSprinkles", touchedObject);
				int gameScore = PlayerPrefs.GetInt(SharedData.gameScore, 0);
				gameScore ++;
				PlayerPrefs.SetInt(SharedData.gameScore, gameScore);
				menuManager.SendMessage("UpdateScore");
				Destroy (touchedObject);
			}
		}
	}
	
	// When the player hits a special candy with this type, either end the game, or use their freebie
	IEnumerator CactusCandyPressed(GameObject cactus){
		soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.CACTUS);
		// A stored reward life of 1 absorbs this hit instead of ending the round.
		if(PlayerPrefs.GetInt(SharedData.rewardLife,0) == 0){
			// if the player has NOT collected their free reward
			
			StopCoroutine("CandiesProduction");
			dailyRewardImage.SetActive(false);
			// end the game at once, so that touches and landings during the shake are ignored
			isGameOver = true;
			// shake the cactus 
			iTween.ShakePosition(cactus, new Vector3(0.2f,0.2f,0f), 2f);
			yield return new WaitForSeconds(1f);
			Destroy(cactus);
			// revivalStartTimer is recorded but not read in this class.
			revivalStartTimer=timer;
			UpdateScoresData();
			
			// hide all the candies
			GameObject[] candies = GameObject.FindGameObjectsWithTag("Candy");
			foreach(GameObject candy in candies){
				candy.SendMessage ("HideAndDestroy");
			}
			// Update the score and show the game over screen
			menuManager.SendMessage("UpdateScore");
			menuManager.SendMessage("ShowGameOverMenu");
			
		}else{
			// if the player HAS collected their free reward:
			Destroy (cactus);
			
			// stop the game
			StopCoroutine("CandiesProduction");
						
			// hide all candies on screen, then play an animation for using the freebie
			GameObject[] candies = GameObject.FindGameObjectsWithTag("Candy");
			foreach(GameObject candy in candies){
				candy.SendMessage ("HideAndDestroy");
			}
			StartCoroutine(DailyRewardButtonAnim());
		}
	}
	
	// When the player hits a special candy with this type, stop the candy generator for a few seconds
	IEnumerator FreezeCandyPressed(GameObject candy){
		// stop the game
		StopCoroutine("CandiesProduction");
		yield return new WaitForSeconds(0.1f);
		soundManager.SendMessage("PlayEffect", SoundManager.EffectSoundType.FREEZE);
		Destroy (candy);
		GameObject[] candies = GameObject.FindGameObjectsWithTag("Candy");
		foreach(GameObject c in candies){
			c.SendMessage("FreezeCandy");
		}
		// Production stays stopped until every Candy-tagged object has gone. Frozen candies must
		// therefore be removed by their own FreezeCandy handling, or the game never resumes.
		while(candies.Length > 0){
			// wait until no candies are left on screen before resuming the game
			yield return new WaitForSeconds(0.01f);
			candies = GameObject.FindGameObjectsWithTag("Candy");
		}
		// when all candies are gone, continue the game
		StartCoroutine("CandiesProduction");
	}
	
	// we just destroyed the tutorial hand, so wait a bit and then start the game
	IEnumerator ResumeGameAfterTutorial(){
		yield return new WaitForSeconds(1f);
		StartGame();
	}
	
	
	/// <summary>
	/// Moves the clouds at a fixed rate.
	/// </summary>
	void FixedUpdate(){
		// at all times, clouds should move horizontally. Check for this
		MoveClouds();
	}
	
	
	
	
	void MoveClouds(){
		// Clouds move from horizontal left position to horiziontal right position, so check each cloud and assess if we should reset its position or not
		for(int i = 0; i < clouds.Length; i++){
			// The wrap threshold, 7.675, is slightly smaller than the reset x, -7.765, so a cloud
			// appears a little further left than where it left on the right.
			if(clouds[i].transform.position.x > 7.675f){
				clouds[i].transform.position = new Vector2(-7.765f, clouds[i].transform.position.y);
			}else{
				// Time.deltaTime here is the fixed timestep, since this runs from FixedUpdate.
				clouds[i].transform.position = new Vector2(clouds[i].transform.position.x + (Time.deltaTime*0.1f), clouds[i].transform.position.y);
			}
		}
	}
	// this function shows the sprinkles animation when candies are hit
	IEnumerator ShowSprinkles(GameObject candy){
		GameObject sprinkle = Instantiate (sprinkles, candy.transform.position, Quaternion.identity);
		for(int i = 0; i < sprinkleSprites.Length; i++){
			yield return new WaitForSeconds(0.025f);
			sprinkle.GetComponent<SpriteRenderer>().sprite = sprinkleSprites[i];
		}
		Destroy(sprinkle);
	}
	// this function displays a lone candy in the center box for the tutorial
	IEnumerator DropOneCandyAndPause(){
		// Uses candies[8], so at least nine candy prefabs are needed. Gravity is removed after
		// half a second so the candy stays in view.
		GameObject candy = Instantiate (candies[8], generators[1].transform.position, Quaternion.identity);
		yield return new WaitForSeconds(0.5f);
		candy.GetComponent<Rigidbody2D>().gravityScale = 0f;
		candy.GetComponent<Rigidbody2D>().velocity = new Vector2(0f,0f);
		yield return new WaitForSeconds(1f);
		ShowTutorialHandTowardsCandy(candy);
		menuManager.GetComponent<MenuManager>().ShowTutorialText(true);
	}
	
	// Display a hand telling the player which direction their finger should move
	void ShowTutorialHandTowardsCandy(GameObject candy){
		tutorialHand = Instantiate (handPrefab, new Vector3(candy.transform.position.x + 1f, candy.transform.position.y - 0.5f, candy.transform.position.z), Quaternion.identity);
		// animate the hand
		StartCoroutine(AnimateHand(tutorialHand));
		// Taps are accepted only once the hand is showing.
		blockTouchBeforeCandyInPositionForTutorial = false;
	}
	// This function causes the hand prefab to do a hand-like animation which shows the finger being rubbed towards the left
	IEnumerator AnimateHand(GameObject hand){
		// The null check protects the loop after the hand is destroyed. The coroutine restarts
		// itself each cycle instead of looping.
		yield return null;
		if(hand != null){
			yield return new WaitForSeconds(0.75f);
			iTween.MoveBy(hand, iTween.Hash("x",-0.75,"time",1.5f));
			yield return new WaitForSeconds(1.5f);
			iTween.ScaleTo(hand, iTween.Hash("x",0.9f,"y",0.9f,"time",0.25f));
			yield return new WaitForSeconds(0.25f);
			iTween.ScaleTo(hand, iTween.Hash("x",1f,"y",1f,"time",0.25f));
			yield return new WaitForSeconds(0.25f);
			iTween.MoveBy(hand, iTween.Hash("x",0.75,"time",1.5f));
			yield return new WaitForSeconds(0.75f);
			StopCoroutine(AnimateHand(hand));
			StartCoroutine(AnimateHand(hand));
		}
	}




	/// <summary>
	/// Runs one spawn per pass, then restarts itself by name so that
	/// StopCoroutine("CandiesProduction") elsewhere can stop the chain.
	/// </summary>
	IEnumerator CandiesProduction(){
		if(isGameOver==false){
			
			difference = startTime - timer;
			
			
			yield return new WaitForSeconds(difference);
			
			GenerateRandomCandies();
			
			StopCoroutine("CandiesProduction");
			StartCoroutine ("CandiesProduction");
		}else{
			StopCoroutine("CandiesProduction");
		}
	}
	
	void GenerateRandomCandies(){
		
		// found out which generator to dispense from
		int generatorToShoot = Random.Range (0,4);
			
		if(isArcadeMode == true){
			// if we are in arcade mode, check if we need to generate a timer candy, a freeze candy, or a cactus candy 

			int candyToDispense = Random.Range(0,6);
			
			// rarely (1/6) dispense a special candy
			if(candyToDispense == 0){
				int candyType = Random.Range(0,3);
				Instantiate (specialCandies[candyType], generators[generatorToShoot].transform.position, Quaternion.identity);	
			}else{
				// if we are not dispensing a special candy
				candyToDispense = Random.Range(0,3);
				
				// likely (2/3) dispense a candy
				if(candyToDispense <= 1){
					int randomCandy = Random.Range(0,candies.Length);
					Instantiate (candies[randomCandy], generators[generatorToShoot].transform.position, Quaternion.identity);
				}else{
					// (1/3) otherwise dispense the most lethal of the special candies, the cactus
					Instantiate (specialCandies[0], generators[generatorToShoot].transform.position, Quaternion.identity);
				}
			}
		}else{
			// if we are in normal mode
			
			// just dispense random candies
			int randomCandy = Random.Range(0,candies.Length);
			Instantiate (candies[randomCandy], generators[generatorToShoot].transform.position, Quaternion.identity);		
		}
			
	}
	
	
	void DestroyAllCandiesAndStopGeneration(){
		isGameOver = true;
		StopCoroutine ("CandiesProduction");
		ResetCharactersPosition();
		// destroy all candies on screen
		GameObject[] candies = GameObject.FindGameObjectsWithTag("Candy");
		foreach(GameObject candy in candies){
			Destroy(candy);
		}
	}
	// snap all characters to their neutral position
	void ResetCharactersPosition(){
		GameObject[] characters = GameObject.FindGameObjectsWithTag("Character");
		foreach(GameObject character in characters){
			character.SendMessage("ResetPosition");
		}
	}
	
	// if the player collided with a candy, alert one character (the one closest to the collision) to look for the candy in shock, and show them the collided candy
	void AlertCharacters(GameObject droppedCandy){
		// a candy that lands once the round is over wakes nobody
		if(isGameOver){
			return;
		}
		// if the player has no reward left
		if(PlayerPrefs.GetInt(SharedData.rewardLife,0) == 0){
			dailyRewardImage.SetActive(false);
			
			// lock primary game actions
			isGameOver = true;
			revivalStartTimer=timer;
			StopCoroutine ("CandiesProduction");
			// The tag is changed briefly so the HideAndDestroy sweep below skips the fallen candy.
			// It is then restored.
			droppedCandy.tag = "DroppedCandy"; // change status of fallen candy
			
			
			// find and destroy all candies 
			GameObject[] candies = GameObject.FindGameObjectsWithTag("Candy");
			foreach(GameObject candy in candies){
				candy.SendMessage ("HideAndDestroy");
			}
			
			// change back to previous status
			droppedCandy.tag = "Candy";
			
			// rotate and scale the fallen candy depending on its number
			string candyNumber = Regex.Match(droppedCandy.transform.name, @"\d+").Value;
			if(candyNumber == "1" 
				|| candyNumber == "2" 
				|| candyNumber == "3" 
				|| candyNumber == "4"){
				
				droppedCandy.transform.Rotate(new Vector3(45,0,45));
				droppedCandy.transform.localScale = new Vector3(0.3f,0.3f,0.3f);
			
			}else if(candyNumber == "9"
					|| candyNumber == "10"
					|| candyNumber == "11"
					|| candyNumber == "12"){
				
				droppedCandy.transform.Rotate(new Vector3(45,0,0));
				droppedCandy.transform.localScale = new Vector3(0.25f,0.25f,0.25f);
				
			}else{
				droppedCandy.transform.Rotate(new Vector3(45,0,0));
				droppedCandy.transform.localScale = new Vector3(0.35f,0.35f,0.35f);
			}
			
			// update score
			UpdateScoresData();
			
			// Find out which character is closest to the candy, and let them go in shock
			int closestCharacter = -1;
		    // Uses squared distances, so a character farther than 10 units away is never chosen.
		    // If none is within 10 units, the index stays at -1 and the lookup below fails.
		    float shortestDistance = 100f;
			
		    for (int i = 0; i < characters.Length; i++) {
		        Vector3 offset = droppedCandy.transform.position - characters[i].transform.position;
		        float distance = offset.sqrMagnitude;
		        if (shortestDistance >= distance) {
				    closestCharacter = i;
				    shortestDistance = distance;
		        }
		    }
			
			// stop level up dialogs
			menuManager.GetComponent<MenuManager>().StopLevelUpTextsCoRoutine();
			
		    characters[closestCharacter].SendMessage("SeenCandy",droppedCandy);

		}else{
			// if the player still has a reward life, hide all candies
			StopCoroutine ("CandiesProduction");
			GameObject[] candies = GameObject.FindGameObjectsWithTag("Candy");
			foreach(GameObject candy in candies){
				candy.SendMessage ("HideAndDestroy");
			}
			// and start the animation for using a free reward
			StartCoroutine(DailyRewardButtonAnim());
		}
	}
	
	// Show the animation for hitting the daily reward anim
	IEnumerator DailyRewardButtonAnim(){
		iTween.PunchScale(dailyRewardImage, new Vector3(1f,1f,0f), 3f);
		yield return new WaitForSeconds(0.8f);
		dailyRewardImage.SetActive(false);
		yield return new WaitForSeconds(0.2f);
		// The reward life is cleared only after the revival has restarted production.
		ResumeGameAfterRevival();
		PlayerPrefs.SetInt(SharedData.rewardLife,0);
	}
	
	
	
	// Destroy all candies on screen
	void DestroyAllRemainingCandies(){
		GameObject[] candies = GameObject.FindGameObjectsWithTag("Candy");
		// Unlike DestroyAllCandiesAndStopGeneration, this leaves production and isGameOver
		// unchanged.
		for(int i = 0; candies != null && i < candies.Length; i++){
			Destroy(candies[i]);
		}
	}
	// Resume the game after the player has used their reward
	void ResumeGameAfterRevival(){
		isGameOver = false;
		timer = 0.0001f;
		StartCoroutine("CandiesProduction");
	}
	// update the best score if the player has improved, and post to leaderboard server
	void UpdateScoresData(){
		int gameScore = PlayerPrefs.GetInt(SharedData.gameScore,0);
		int currentScore = PlayerPrefs.GetInt(SharedData.bestScore, 0);
		if(gameScore > currentScore){
			currentScore = gameScore;
			PlayerPrefs.SetInt(SharedData.bestScore,currentScore);
			// Post to leaderboard server, specify type of score update
			if(leaderboardManager != null){
				leaderboardManager.GetComponent<LeaderboardManager>().PostLeaderBoardScore (currentScore, 1);
			}else{
				leaderboardManager = GameObject.FindGameObjectWithTag("LeaderboardManager");
				// Falls back to looking the manager up by tag in case it was missing at Start.
				leaderboardManager.GetComponent<LeaderboardManager>().PostLeaderBoardScore (currentScore, 1);
			}
		}
	}
	// When the player starts a new game, reset the score to 0
	void ResetScoreForNewGame(){
		if(PlayerPrefs.GetInt(SharedData.rewardScore,0) > 0){
			// A pending head-start score replaces the usual zero and is used up once.
			PlayerPrefs.SetInt (SharedData.gameScore, PlayerPrefs.GetInt(SharedData.rewardScore,0));
			PlayerPrefs.SetInt (SharedData.rewardScore,0);
		}else{
			PlayerPrefs.SetInt (SharedData.gameScore, 0);
		}
	}
	
	// toggle pausing of the game
	void PauseGame(bool status){
		isGamePaused = status;
	}
	
	IEnumerator ShowArcadeTutorial(){
		yield return null;
		// Yields one frame before setting the flag, so the tap that started the game is not
		// counted by GameObjectTouched.
		arcadeTutorialActive = true;
		menuManager.GetComponent<MenuManager>().ShowArcadeTutorialImage();
	}
}
