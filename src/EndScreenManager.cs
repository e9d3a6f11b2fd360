using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class EndScreenManager : MonoBehaviour {
	public static EndScreenManager instance;
	public GameObject endScreen;
	public GameObject endScreenStatLabels;
	public GameObject loseLabel;
	public GameObject winLabel;
	public GameObject expFrame;
	public GameObject continueButton;
	public GameObject continueButtonLabel;
	public GameObject rematchProceedReturnButton;
	public GameObject rematchButton;
	public GameObject quitButton;
	public GameObject nextButton;
	public GameObject pauseButton;
	public GameObject bloodSplat;

	public GameObject levelLabel;
	private UILabel _levelNLabel;
	public UILabel levelNLabel {
		get { return _levelNLabel ?? (_levelNLabel = levelLabel.GetComponent<UILabel>()); }
	}
	private GameObject noiseClone;
	private GameObject genericPopup;
	public List<UILabel> values = new List<UILabel>();
	public List<GameObject> expPoints = new List<GameObject>();
	public TroopsLevelUpScript troopsLevelUpScript;
	
	// Properties
	public FixCameraFollow fixCameraFollow;
	public bool isOnEndScreen;
	public bool didWin;
	private PlayerDataController _pdataController;
	protected PlayerDataController pdataController {
		get { return _pdataController ?? (_pdataController = PlayerDataController.instance); }
	}
	private AudioManager _audioManager;
	public AudioManager audioManager {
		get { return _audioManager ?? (_audioManager = AudioManager.instance); }
	}
	private GameAmbience _gameAmbience;
	public GameAmbience gameAmbience {
		get { return _gameAmbience ?? (_gameAmbience = CBattleManager.GetInstance().gameAmbience); }
	}
	
	// AdManager
	private bool willWatchAds;
	
	// Vars for death cam 
	public bool didFocusCamOnPlayer;
	private Transform mainCamPos;
	private Transform endScreenCam;
	private float speed = 5;

	// Use this for initialization
	void Start () {
		if (EndScreenManager.instance != this) {
			EndScreenManager.instance = this;
		}

		noiseClone = Instantiate(Resources.Load("Prefabs/UI/WhiteNoiseImages"), transform.position, transform.rotation) as GameObject;
		noiseClone.transform.parent = transform;
		noiseClone.transform.localScale = Vector3.one;
		
		genericPopup = Instantiate(Resources.Load("Prefabs/UI/GenericPopupManager")) as GameObject;
		genericPopup.transform.parent = endScreen.transform.parent;
		genericPopup.transform.localPosition = Vector3.zero;
		genericPopup.transform.localScale = Vector3.one;
		
		Transform nguiCamera = transform.FindChild("NGUICamera");
		if (nguiCamera != null) {
			nguiCamera.GetComponent<Camera>().depth = 10;
		}

		// Get the camera rig for end screen animation
		GameObject camRig = GameObject.Find("Car Camera Rig");
		if (camRig != null) {
			fixCameraFollow = camRig.GetComponent<FixCameraFollow>();
		}
	}
	
	// Update is called once per frame
	void Update () {
#if UNITY_EDITOR
		// Editor-only shortcuts to the end screens; a device's keyboard reaches none.
		if (Input.GetKeyDown(KeyCode.T)) {
			ShowTroopsLevelUpPopup();
		}
		
		if (Input.GetKeyDown(KeyCode.U)) {
			LevelUpScript.instance.ShowLevelUp(pdataController.userLevel);
		}
		
		if (Input.GetKeyDown(KeyCode.W)) {
			StartWinCoroutine();
		}
		
		if (Input.GetKeyDown(KeyCode.L)) {
			StartLoseCoroutine();
		}
		
		if (Input.GetKeyDown(KeyCode.S)) {
			EndScreenStatsPopupManager.instance.StartStatsPopupAnimation();
		}
		
		if (Input.GetKeyDown(KeyCode.K)) {
			troopsLevelUpScript.OnClickContinue();
		}
#endif
		
		if (Input.GetMouseButton(0)) {
		}
	}
	
	private void OnFinishEndingDialog() {
		if (didWin) {
			StartCoroutine(ShowWinScreen());
		} else {
			StartCoroutine(ShowLoseScreen());
		}
	}
	
	public void StartLoseCoroutine() {
		didWin = false;
		CBattleManager.GetInstance().HideArrowAndLifeDisplay();
		PauseManager.instance.pauseButton.SetActive(false);
		StartCoroutine(ShowLoseScreen());
	}

	public void StartWinCoroutine() {
		didWin = true;
		CBattleManager.GetInstance().HideArrowAndLifeDisplay();
		PauseManager.instance.pauseButton.SetActive(false);
		StartCoroutine(ShowWinScreen());
	}

	private IEnumerator ShowLoseScreen() {
		
		gameAmbience.relativeVolume = 0.25f;
		audioManager.play_bgm("Audio/BGM/Gangster2", true, true);
		yield return new WaitForSeconds(0.3f);

		if (!isOnEndScreen) {
			CBattleManager.GetInstance().StopAllAI();
			JoyStickController.instance.EnableAll(false);
			MoveCameraForEndScreen();
		
			TransitionManager.instance.ControlFade(true);
		}
		
		isOnEndScreen = true;

		yield return new WaitForSeconds(1.0f);
		
		// Destroy the timer
		if (TimerScript.instance != null) {
			TimerScript.instance.gameObject.SetActive(false);
			TimerScript.instance.enabled = false;
		}
		
		// Set the stats (total stats)
		System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(CBattleManager.GetInstance().time);
		// Only the Minutes part of the TimeSpan is shown, so hours drop out; the third field is
		// hundredths of a second. Example: 75.437 s gives "01 : 15 : 43".
		string timeString = string.Format("{0:D2} : {1:D2} : {2:D2}", timeSpan.Minutes, timeSpan.Seconds, (timeSpan.Milliseconds / 10));
		
		// Losing pays 10% of the fight reward and 10% of the critical bonus. Example: reward 500
		// and criticalBonus 3 give 50 + 30 = 80 cash.
		float fightReward = (pdataController.currentFightReward * 0.1f);
		
		// 10% of the critical bonus
		float criticalBonusReward = (CBattleManager.GetInstance().criticalBonus * 100) * 0.1f;
		
		// Only the rounded total goes into cash; the per-line values shown below are unrounded
		// floats, so a row may differ from the total by a fraction.
		int totalReward = Mathf.RoundToInt(fightReward + criticalBonusReward);
		
		// Cash is only granted when postStage0 is false; the same rule gates the win path.
		if (!CBattleManager.GetInstance().postStage0)
			pdataController.cash += totalReward; // add the money

		values[0].text = CBattleManager.GetInstance().enemiesDefeated.ToString();
		values[1].text = timeString;
		// The "#" format prints nothing for zero, so a zero reward shows an empty label rather
		// than "0".
		values[2].text = fightReward.ToString("#");
		values[3].text = criticalBonusReward.ToString();
		values[4].text = (totalReward).ToString("#");
		
		endScreen.SetActive(true);
		yield return new WaitForSeconds(0.2f);

		iTween.ShakePosition(loseLabel, Vector3.up * 0.05f, 0.2f); 
		yield return new WaitForSeconds(0.1f);
		loseLabel.SetActive(true);
	    
		yield return new WaitForSeconds(0.2f);
		StartCoroutine(ShowExpBar());
		yield return new WaitForSeconds(0.2f);

		endScreenStatLabels.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		
		for (int i = 0; i < values.Count; i++) {
			
			if (i >= 2) {
				audioManager.play_sfx("Audio/SFX2.0/Mission Reward", false);
			}
			
			values[i].gameObject.SetActive(true);
			iTween.PunchScale(values[i].gameObject, Vector3.one * 0.7f, 0.5f);
			yield return new WaitForSeconds(0.3f);
		}

		rematchProceedReturnButton.SetActive(true);
		// A negative X scale mirrors the button group on the lose screen; rematch and quit swap
		// places below for the same layout.
		rematchProceedReturnButton.transform.localScale = new Vector3(-1, 1, 1);

		Vector3 temp = rematchButton.transform.localPosition;
		rematchButton.transform.localPosition = quitButton.transform.localPosition;
		quitButton.transform.localPosition = temp;
		yield return new WaitForSeconds(0.3f);

		// Challenge matches never offer a rematch, on either screen.
		if (pdataController.matchType != PlayerDataController.MatchType.Challenge) {
			rematchButton.SetActive(true);
			rematchButton.transform.localScale = new Vector3(-1, 1, 1);
			iTween.PunchScale(rematchButton, Vector3.one * 0.5f, 0.5f);
			yield return new WaitForSeconds(0.2f);
		}
		
		audioManager.play_sfx("Audio/SFX2.0/UI_Proceed", false);
		quitButton.SetActive(true);
		quitButton.transform.localScale = new Vector3(-1, 1, 1);
		iTween.PunchScale(quitButton, Vector3.one * 0.5f, 0.5f);
		
	}

	private IEnumerator ShowWinScreen() {
		
		gameAmbience.relativeVolume = 0.1f;
		audioManager.play_bgm("Audio/BGM/Gangster10", true, true);

		// The camera move, AI stop and fade run only once, even when the screen is started a
		// second time.
		if (!isOnEndScreen) {
			// Initiate black fade out
			yield return new WaitForSeconds(0.3f);
			CBattleManager.GetInstance().StopAllAI();
			JoyStickController.instance.EnableJoyStickOnly(false);
			MoveCameraForEndScreen();
		
			TransitionManager.instance.ControlFade(true);
		}

		isOnEndScreen = true;

		yield return new WaitForEndOfFrame();
		
		// Destroy the timer
		if (TimerScript.instance != null) {
			TimerScript.instance.gameObject.SetActive(false);
			TimerScript.instance.enabled = false;
		}
		
		// Set the stats (total stats)
		System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(CBattleManager.GetInstance().time);
		string timeString = string.Format("{0:D2} : {1:D2} : {2:D2}", timeSpan.Minutes, timeSpan.Seconds, (timeSpan.Milliseconds / 10));

		// Winning pays the full fight reward plus 100 per critical bonus. Example: reward 500 and
		// criticalBonus 3 give 800.
		int fightReward = pdataController.currentFightReward;
		int criticalBonusReward = CBattleManager.GetInstance().criticalBonus * 100;
		
		int totalReward = fightReward + criticalBonusReward;

		if (!CBattleManager.GetInstance().postStage0)
			pdataController.cash += totalReward; // add the money

		values[0].text = CBattleManager.GetInstance().enemiesDefeated.ToString();
		values[1].text = timeString;
		values[2].text = fightReward.ToString("#");
		values[3].text = criticalBonusReward.ToString();
		values[4].text = (totalReward).ToString("#");
		
		endScreen.SetActive(true);
		yield return new WaitForSeconds(0.2f);

		iTween.ShakePosition(winLabel, Vector3.up * 0.03f, 0.1f);
		yield return new WaitForSeconds(0.1f);
		winLabel.SetActive(true);
		
		yield return new WaitForSeconds(0.2f);
		StartCoroutine(ShowExpBar());
		yield return new WaitForSeconds(0.2f);

		endScreenStatLabels.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		
		for (int i = 0; i < values.Count; i++) {
			
			if (i >= 2) {
				audioManager.play_sfx("Audio/SFX2.0/Mission Reward", false);
			}
			
			values[i].gameObject.SetActive(true);
			iTween.PunchScale(values[i].gameObject, Vector3.one * 0.7f, 0.5f);
			yield return new WaitForSeconds(0.3f);
		}
		
		// postStage0 wins show only the continue button in place of rematch and next.
		if (CBattleManager.GetInstance().postStage0) {
			continueButton.SetActive(true);
			yield return new WaitForSeconds(0.3f);
			audioManager.play_sfx("Audio/SFX2.0/UI_Proceed", false);
			continueButtonLabel.SetActive(true);
			iTween.PunchScale(continueButtonLabel, Vector3.one * 0.5f, 0.5f);
		} else {
			rematchProceedReturnButton.SetActive(true);
			yield return new WaitForSeconds(0.3f);

			if (pdataController.matchType != PlayerDataController.MatchType.Challenge) {
				rematchButton.SetActive(true);
				iTween.PunchScale(rematchButton, Vector3.one * 0.5f, 0.5f);
				yield return new WaitForSeconds(0.2f);
			}

			audioManager.play_sfx("Audio/SFX2.0/UI_Proceed", false);
			nextButton.SetActive(true);
			iTween.PunchScale(nextButton, Vector3.one * 0.5f, 0.5f);
		}
		
		yield return new WaitForSeconds(0.5f);
	}
	
	public void StartRetryCoroutine() {
		if (AdManager.Instance.CanShowAds()) {
			ShowWatchAdsConfirmationPopup();
		} else {
			ContinueRetryCoroutine();
		}
	}

	/// <summary>
	/// Both ad handlers are detached first so a later ad close cannot start a second retry.
	/// </summary>
	public void ContinueRetryCoroutine() {
		AdManager.Instance.OnAdClosed -= ContinueRetryCoroutine;
		AdManager.Instance.OnAdFinished -= RewardStats;
		StartCoroutine(RetryCoroutine());
	}

	private IEnumerator RetryCoroutine() {
		// The fight cost is charged again on each retry; a cost of zero or less charges nothing.
		if (pdataController.currentFightCost > 0)
			pdataController.cash -= pdataController.currentFightCost; // pay the fight cost
		
		endScreen.SetActive(false);
		noiseClone.GetComponent<WhiteNoiseScript>().PlayCoroutine();
		yield return new WaitForEndOfFrame();
		// The flag is set before the scene reload so the reloaded scene can tell it was a retry.
		pdataController.didRetryGameScene = true;
		
		
		TransitionManager.instance.TransitionTo(Application.loadedLevelName);
	}

	private IEnumerator StartEndDialogue() {
		if (!pdataController.isGDAPMode) {
			// Uses the first enemy's name, so the enemy list must not be empty when GDAP mode is
			// off.
			DialogManager.instance.StartEndingDialog(CBattleManager.GetInstance().activePlayer.isAlive, CBattleManager.GetInstance().GetEnemies()[0].cdata.characterName);
			
			// Wait for dialog to end
			while (!DialogManager.instance.didFinishEndingDialog) {
				yield return new WaitForEndOfFrame();
			}
		}
		
		ContinueToStageSelect();
	}
	
	public void StartMainMenuTransition() {
		// Stopping by name first keeps only one transition coroutine running; this needs the
		// string form of StartCoroutine.
		StopCoroutine("StartMainMenuTransitionCoroutine");
		StartCoroutine("StartMainMenuTransitionCoroutine");
	}

	private IEnumerator StartMainMenuTransitionCoroutine() {
		if (!pdataController.isGDAPMode) {
			DialogManager.instance.StartEndingDialog(CBattleManager.GetInstance().activePlayer.isAlive, CBattleManager.GetInstance().GetEnemies()[0].cdata.characterName);
			
			// Wait for dialog to end
			while (!DialogManager.instance.didFinishEndingDialog) {
				yield return new WaitForEndOfFrame();
			}
		}
		
		AdManager.Instance.OnAdClosed -= ContinueToStageSelect;
		AdManager.Instance.OnAdShowFailed -= ContinueToStageSelect;
		LeaveFightTo("mainmenu");
	}

	// The tutorial fight's end screens leave through EndTutorial, which returns to the main menu.
	public void LeaveFightTo(string sceneName) {
		if (pdataController.isTutorial) TutorialManager.instance.EndTutorial();
		else TransitionManager.instance.TransitionTo(sceneName);
	}

	public void StartStageSelectTransition() {
		StartCoroutine(StartEndDialogue());
		Debug.Log("Continue Count: " + pdataController.continueAdViewCount);
	}

	private void ContinueToStageSelect() {
		AdManager.Instance.OnAdClosed -= ContinueToStageSelect;
		AdManager.Instance.OnAdShowFailed -= ContinueToStageSelect;
		LeaveFightTo("stageselect");
	}

	private IEnumerator ShowExpBar() {
		levelLabel.SetActive(true);
		// After postStage0 the level has already been raised, so one is subtracted to show the
		// level the bar starts from before it animates.
		levelNLabel.text = "LEVEL " + (pdataController.userLevel - (CBattleManager.GetInstance().postStage0 ? 1 : 0));
		expFrame.SetActive(true);

		// current exp in frame
		int currentXPToBar = Mathf.Clamp(Mathf.RoundToInt(pdataController.currentExpRatio * expPoints.Count), 0, expPoints.Count);
		for (int i = 0; i < currentXPToBar; i++) {
			expPoints[i].SetActive(true);
		}

		yield return new WaitForSeconds(0.7f);
		// XP must be added after the starting bar is drawn, so the second ratio read below
		// reflects the gain and the difference is animated.
		AddPlayerXP();
		AddXPOnFieldMembers();
		yield return new WaitForEndOfFrame();
		AudioSource auSource = audioManager.play_sfx("Audio/SFX2.0/Level bar", true);

		// exp to be added in frame
		if (pdataController.didLevelUp && LevelUpScript.instance != null) {
			for (int i = currentXPToBar; i < expPoints.Count; i++) {
				// Each point waits longer than the one before: i / Count of a second.
				yield return new WaitForSeconds((float)i / expPoints.Count);
				expPoints[i].SetActive(true);
			}

			yield return new WaitForSeconds(0.1f);
			levelNLabel.text = "LEVEL " + pdataController.userLevel;

			for (int i = 0; i < expPoints.Count; i++) {
				expPoints[i].SetActive(false);
			}

			currentXPToBar = Mathf.Clamp(Mathf.RoundToInt(pdataController.currentExpRatio * expPoints.Count), 0, expPoints.Count);
			for (int i = 0; i < currentXPToBar; i++) {
				yield return new WaitForSeconds((float)i / expPoints.Count);
				expPoints[i].SetActive(true);
			}
		} else {
			// Without a level up only the points between the old and new ratio are lit; a ratio
			// that did not grow lights nothing.
			int oldXPToBar = currentXPToBar;
			currentXPToBar = Mathf.Clamp(Mathf.RoundToInt(pdataController.currentExpRatio * expPoints.Count), 0, expPoints.Count);
			for (int i = oldXPToBar; i < currentXPToBar; i++) {
				yield return new WaitForSeconds((float)i / expPoints.Count);
				expPoints[i].SetActive(true);
			}
		}

		// The level-bar loop was started with looping on, so it must be stopped here or it keeps
		// playing.
		auSource.Stop();
		yield return new WaitForSeconds(0.5f);
	}
	
	private void AddPlayerXP() {
		// In postStage0 player XP is skipped unless GDAP mode is on.
		if (CBattleManager.GetInstance().postStage0 && !pdataController.isGDAPMode)
			return;
			
		// Player XP is enemies defeated times the larger of level*4 and 20. Example: 3 enemies at
		// level 8 give 3 * 32 = 96; MatchFight makes it 480 and a loss takes 10%.
		float exp = (CBattleManager.GetInstance().enemiesDefeated) * Mathf.Max(pdataController.userLevel * 4, 20);
		if (pdataController.matchType == PlayerDataController.MatchType.MatchFight) {
			exp *= 5;
		}
		
		if (!didWin) {
			exp = exp * 0.1f;
		}

		pdataController.AddUserExp(exp);
	}
	
	// XP from total defeated enemies
	private void AddXPOnFieldMembers() {
		
		List<CBaseCharacterController> FieldMembers = CBattleManager.GetInstance().GetFieldMembers();
		
		if (pdataController.isTutorial) {
			// In the tutorial the first field member gets exactly the XP its current level
			// requires, and the other members get nothing.
			FieldMembers[0].cdata.AddXP(FieldMembers[0].cdata.currentLevelRequiredExp);
		} else {
			// XP from dead enemies is split evenly across field members; an empty member list
			// would divide by zero.
			float XPGain = GetTotalXPGainedFromCurrentStage() / FieldMembers.Count;

			if (pdataController.matchType == PlayerDataController.MatchType.MatchFight) {
				XPGain = XPGain * 5;
			}
			
			if (!didWin) {
				XPGain = XPGain * 0.1f;
			}

			for (int i = 0; i < FieldMembers.Count; i++) {
				bool didLevelUp = FieldMembers[i].cdata.AddXP(XPGain);
			}
		}
	}

	// Get the totalXP gained (before debug)
	private float GetTotalXPGainedFromCurrentStage() {
		float XP = 0.0f;
		
		List<CBaseCharacterController> enemies = CBattleManager.GetInstance().GetEnemies();

		for (int i = 0; i < enemies.Count; i++) {
			if (!enemies[i].isAlive) {
				XP += ComputeCharXPGained(enemies[i].level);
			}
		}
		return XP;
	}
	
	//Average
	private float ComputeCharXPGained(int level) {
		// Each dead enemy gives level * 1.25 XP with a floor of 5. Example: level 2 gives 5, level
		// 10 gives 12.5.
		return Mathf.Max((level * 10) * 0.125f, 5);
	}

	public void ShowTroopsLevelUpPopup() {
		troopsLevelUpScript.Show();
	}
	
	public void HideTroopsLevelUpPopup() {
		troopsLevelUpScript.Hide();
	}

	public void MoveCameraForEndScreen() {
		StopCoroutine("MoveCameraForEndScreenCoroutine");
		StartCoroutine("MoveCameraForEndScreenCoroutine");
	}

	private IEnumerator MoveCameraForEndScreenCoroutine() {
		// Simulate the window width were .5 seconds
		float time = 0.0f;
		// Slides the camera offset left from 0 to 1 over half a second. Example: at 0.25 s the
		// offset is 0.5 units.
		while ((time += Time.deltaTime) < 0.5f) {
			fixCameraFollow.SetDifference(Vector3.left * (time * 2f));				
			yield return new WaitForEndOfFrame();
		}

		// Last ensures it sets the end differ
		fixCameraFollow.SetDifference(Vector3.left);
	}
	
	private void ShowWatchAdsConfirmationPopup() {
		GenericPopupManager.instance.ShowConfirmWatchAdsPopup("RETRY", "Watch ads to retry", "Get 10% boost on all stats", OnClickWatchAdsYes, OnClickWatchAdsNo, OnWatchAdsConfirmationPopupClosed, 0.1f);
	}

	private void OnClickWatchAdsYes() {
		willWatchAds = true;
		GenericPopupManager.instance.HidePopup();
	}

	private void OnClickWatchAdsNo() {
		willWatchAds = false;
		GenericPopupManager.instance.HidePopup();

		ContinueRetryCoroutine();
	}

	/// <summary>
	/// The ad is shown only after the popup has closed, and only if Yes was chosen; No has already
	/// started the retry.
	/// </summary>
	private void OnWatchAdsConfirmationPopupClosed() {
		if (willWatchAds) {
			AdManager.Instance.OnAdFinished += RewardStats;
			// Closing the ad starts the retry whether or not it finished; the bonus is only set by
			// OnAdFinished.
			AdManager.Instance.OnAdClosed += ContinueRetryCoroutine;
			AdManager.Instance.ShowAds();
			willWatchAds = false;
		}
	}

	private void RewardStats() {
		Debug.Log("REWARD STATS");
		AdManager.Instance.OnAdFinished -= RewardStats;
		// A finished ad sets a 1.1 multiplier, the 10% stat boost the popup offers.
		pdataController.adsStatBonusMultiplier = 1.1f;
	}

	// Focuses the camera to the player 
	public void FocusCamOnPlayer() {
		// The victory close-up runs once per screen; the flag is never reset here.
		if (didFocusCamOnPlayer) {
			return;
		}
		didFocusCamOnPlayer = true;
		mainCamPos = GameObject.Find("Main Camera").transform;
		StopCoroutine("_FocusCamOnPlayer");
		StartCoroutine("_FocusCamOnPlayer");
	}

	private IEnumerator _FocusCamOnPlayer() {
		CreateEndScreenCam();
		yield return new WaitForSeconds(0.2f);
		Transform playerPos = CBattleManager.GetInstance().activePlayer.transform;
		Vector3 adjustedPlayerPos = new Vector3(playerPos.position.x, playerPos.position.y + 1.4f, playerPos.position.z);
		adjustedPlayerPos += -playerPos.right * 0.3f;

		endScreenCam.LookAt(adjustedPlayerPos);
		
		Vector3 destination = adjustedPlayerPos;
		destination += playerPos.forward * 2.0f;
		// The target is recomputed every frame so the camera follows a moving player until it is
		// within 0.1 units.
		while (Vector3.Distance(destination, endScreenCam.position) > 0.1f) {
			adjustedPlayerPos = new Vector3(playerPos.position.x, playerPos.position.y + 1.4f, playerPos.position.z);
			adjustedPlayerPos += -playerPos.right * 0.3f;

			endScreenCam.LookAt(adjustedPlayerPos);

			destination = adjustedPlayerPos;
			destination += playerPos.forward * 2.0f;
			Vector3 directionOfTravel = destination - endScreenCam.position;
			directionOfTravel.Normalize();
			endScreenCam.Translate( (directionOfTravel.x * speed * Time.deltaTime),
			                        (directionOfTravel.y * speed * Time.deltaTime),
			                        (directionOfTravel.z * speed * Time.deltaTime), Space.World );
			endScreenCam.LookAt(adjustedPlayerPos);
			yield return new WaitForEndOfFrame();
		}
		
		// Wait, then play a taunt
		yield return new WaitForSeconds(0.5f);
		StartCoroutine("AnimateTaunt");
	}

	private IEnumerator AnimateTaunt() {

		CBaseCharacterController character = CBattleManager.GetInstance().GetFieldMembers()[0];
		// Random.Range with ints excludes the upper bound, so the taunt index is 1 to 7.
		character.tauntIndex = UnityEngine.Random.Range(1,8);
		yield return new WaitForEndOfFrame();
		// The taunt index is held for a single frame, so it acts as a trigger and is then cleared.
		character.tauntIndex = 0;
	}
	
	// Focuses the camera to the player being killed
	public void FocusCamOnPlayerDeath() {
		mainCamPos = GameObject.Find("Main Camera").transform;
		StopCoroutine("_FocusCamOnPlayerDeath");
		StartCoroutine("_FocusCamOnPlayerDeath");
	}
	
	private IEnumerator _FocusCamOnPlayerDeath() {
		
		// Create a camera based on camPos
		float deathCamSpeed = 2f;
		CreateEndScreenCam();
		yield return new WaitForSeconds(0.2f);
		Transform currCamPos = endScreenCam;
		Transform playerPos = CBattleManager.GetInstance().activePlayer.transform.FindChild("mixamorig:Hips");
		Vector3 adjustedPlayerPos = new Vector3(playerPos.position.x, playerPos.position.y + 1.4f, playerPos.position.z);
		adjustedPlayerPos += playerPos.right * 0.5f;
		
		Vector3 destination = adjustedPlayerPos;
		// The first destination is 1 unit up but the loop aims 2 units up, so the camera ends
		// higher than the spot light placement suggests.
		destination.y += 1f;

		// Create Spot light
		Light playerDeathSpotLight = CreateSpotLight();
		playerDeathSpotLight.transform.position = destination + -playerPos.right * 0.3f + -playerPos.forward * 0.3f;
		
		while (Vector3.Distance(destination, currCamPos.position) > 0.1f) {
			adjustedPlayerPos = new Vector3(playerPos.position.x, playerPos.position.y + 1.4f, playerPos.position.z);
			adjustedPlayerPos += playerPos.right * 0.5f;
			
			destination = adjustedPlayerPos;
			destination.y += 2f;
			Vector3 directionOfTravel = destination - currCamPos.position;
			directionOfTravel.Normalize();
			endScreenCam.transform.Translate( (directionOfTravel.x * deathCamSpeed * Time.deltaTime),
			                        (directionOfTravel.y * deathCamSpeed * Time.deltaTime),
			                        (directionOfTravel.z * deathCamSpeed * Time.deltaTime), Space.World );
			endScreenCam.LookAt(adjustedPlayerPos);
			yield return new WaitForEndOfFrame();
		}
	}
	
	private void CreateEndScreenCam() {
		GameObject camPosObj = new GameObject("EndScreenFocusCam");
		camPosObj.transform.position = mainCamPos.position;
		camPosObj.transform.rotation = mainCamPos.rotation;
		
		Camera mainCamComponent = mainCamPos.GetComponent<Camera>();
		Camera camComponent = camPosObj.AddComponent<Camera>();
		camComponent.cullingMask = mainCamPos.GetComponent<Camera>().cullingMask;
		camComponent.backgroundColor = mainCamComponent.backgroundColor;
		camComponent.fieldOfView = mainCamComponent.fieldOfView;
		camComponent.nearClipPlane = mainCamComponent.nearClipPlane;
		camComponent.farClipPlane = mainCamComponent.farClipPlane;
		// One depth above the main camera so this camera draws over it while both are active.
		camComponent.depth = mainCamComponent.depth + 1;
		
		endScreenCam = camPosObj.transform;
	}

	private Light CreateSpotLight() {
		GameObject lightObj = new GameObject("EndScreenSpotLight");
		lightObj.transform.eulerAngles = new Vector3(90, 0, 0);
		
		Light light = lightObj.AddComponent<Light>();
		light.type = LightType.Spot;
		light.spotAngle = 60;
		light.intensity = 1;
		
		return light;
		
	}
}
