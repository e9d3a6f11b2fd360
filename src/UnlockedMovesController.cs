/*
 * After a battle, checks which party members reached a level that unlocks an attack and shows each
 * of them in turn with the move's details, then hands off to the stage-select transition.
 * CheckUnlockedMove2 builds a player-to-attack map and starts UnlockedPlayersMovesCoroutine. That
 * runs PreUnlockedCoroutine once, then UnlockedMoveCoroutine per entry, waiting for OnClickOk
 * before switching to the next character. The player property indexes _unlockedPlayers, so it is
 * only usable after that coroutine fills the list. Dragging on the invisible button spins the
 * shown character, which eases to a stop on release.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnlockedMovesController : MonoBehaviour {
	public Vector3 currMousePos = new Vector3();

	private PlayerDataController _pDataController;
	private CBattleManager _cbattleManager;
	private AttackListingData _attackListingData;
	private AudioManager _audioManager;
	private GameAmbience _gameAmbience;
	private Light[] _sceneLights;
	/// <summary>
	/// When true, players includes members regardless of didLevelUp.
	/// </summary>
	private bool _isTest = false;
	private List<CPController> _players;
	private List<CPController> _unlockedPlayers;
	/// <summary>
	/// Set before each UnlockedMoveCoroutine and cleared by OnClickOk; the sequence waits while it
	/// is true.
	/// </summary>
	private bool _onUnlockedCheckpoint = false;
	private int _unlockedCheckpointIndex = 0;

	public Transform unlockedMoveTransform;
	public SButton invisibleButton;
	public UILabel messageLabel;
	public UIWidget shadeSprite;
	public bool isCharacterRotating = false;
	public float deltaRatio;
	public Transform topRightAnchorTrans;
	public Transform uiRoot;
	public UIWidget blackCoverSprite;
	public Transform unlockedMovesCameraTrans;

	bool _didUnlock = false;
	List<UIWidget> _widgets;
	Dictionary<string, UILabel> _labelMap;
	FixCameraFollow _fixCameraFollow;

	protected PlayerDataController pDataController{
		get{
			// The ?? assignment caches the singleton on first access; the other lazy getters below
			// work the same way.
			return _pDataController ?? (_pDataController = PlayerDataController.instance);
		}
	}

	protected CBattleManager cbattleManager{

		get{
			return _cbattleManager ?? (_cbattleManager = CBattleManager.GetInstance());
		}		
	}

	protected AttackListingData attackListingData{
		get{
			return _attackListingData ?? (_attackListingData = AttackListingData.instance);
		}
	}

	public AudioManager audioManager{
		get{
			return _audioManager ?? (_audioManager = AudioManager.instance);
		}
	}

	public GameAmbience gameAmbience{
		get{
			return _gameAmbience ?? (_gameAmbience = cbattleManager.gameAmbience);
		}
	}

	public Light[] sceneLights{

		get{
			// The lights are found once and cached, so lights created afterwards are not included.
			return _sceneLights ?? (_sceneLights = FindObjectsOfType(typeof(Light)) as Light[]);
		}
	}

	protected List<CPController> players{
		get{
			// Built once. The active player goes first if it levelled up, followed by other field
			// members that levelled up. Every field member gets SetSpecialAttackElementsLayer(25),
			// whether or not it is added.
			if (_players == null) {
				List<CBaseCharacterController> cPlayers = cbattleManager.GetFieldMembers();
				_players = new List<CPController>();

				if (cbattleManager.activePlayer.cdata.didLevelUp || _isTest) {

					cbattleManager.activePlayer.SetSpecialAttackElementsLayer(25);
					_players.Add(cbattleManager.activePlayer);
				}


				for (int i=0; i<cPlayers.Count; ++i) {

					CPController cc = cPlayers[i] as CPController;
					cc.SetSpecialAttackElementsLayer(25);
					
					if(cPlayers[i] != cbattleManager.activePlayer){

						
						if(cPlayers[i].cdata.didLevelUp || _isTest){
							_players.Add(cc);
						}
						
					}
				}

			}

			return _players;
		}
	}

	protected CPController player{
		get{

			// _unlockedPlayers is only assigned inside UnlockedPlayersMovesCoroutine, so earlier
			// access has no list to read.
			return _unlockedPlayers[_unlockedCheckpointIndex];
		}
	}

	public bool didUnlock{
		get{
			return _didUnlock;
		}
	}

	public List<UIWidget> widgets{
		get{
			if(_widgets == null){
				// Inactive widgets are included. The black cover is removed so that only
				// PreUnlockedCoroutine fades it.
				_widgets = new List<UIWidget>(uiRoot.GetComponentsInChildren<UIWidget>(true));
				_widgets.Remove(blackCoverSprite);
			}

			return _widgets;
		}
	}

	protected Dictionary<string, UILabel> labelMap{
		get{

			if(_labelMap == null){

				_labelMap = new Dictionary<string, UILabel>();

				UILabel[] labels = topRightAnchorTrans.GetComponentsInChildren<UILabel>(true);

				for(int i=0; i<labels.Length; ++i){
					
					// Keys are GameObject names, and Dictionary.Add throws on a repeated name.
					// UnlockedMoveCoroutine expects message, name, strength, description and
					// technique.
					_labelMap.Add(labels[i].name, labels[i]);
					
				}
			}

			return _labelMap;
		}
	}

	protected FixCameraFollow fixCameraFollow{
		get{
			return _fixCameraFollow ?? (_fixCameraFollow = GetComponentInChildren<FixCameraFollow>());
		}
	}

	public string message{
		get{
			return messageLabel.text;
		}
		set{
			messageLabel.text = value;
		}
	}

	// Unity.

	protected virtual void Awake () {

		// Stays inactive until CheckUnlockedMove2 finds an unlock and activates it.
		gameObject.SetActive(false);

		for (int i=0; i<sceneLights.Length; ++i) {

			int cullingMask = sceneLights[i].cullingMask;
			// The OR adds the UnlockedMoves2 bit and keeps each light's existing bits, so every
			// scene light also lights that layer.
			sceneLights[i].cullingMask = cullingMask | (1 << LayerMask.NameToLayer("UnlockedMoves2"));

		}

		
	}

	// Unity.

	protected virtual void OnDestroy () {
		// Clears the shared button's callbacks so it stops calling into this destroyed controller.
		invisibleButton.Reset();
	}

	// Action.
	
	private void OnPressRotateCharacter(bool flag){

		isCharacterRotating = flag;
		
		if(flag){
			// Records the press point, so the first drag delta in Update is measured from it.
			currMousePos = Input.mousePosition;
		}
		
	}

	protected void Update(){

		float rotateRate = 10f;
		float easeOutRate = 100;

		if(isCharacterRotating){

			// Horizontal pointer movement in pixels since the last frame; dragging left gives a
			// positive value. For example, 20 px at 60 fps turns the player 20 × (1/60) × 10 ≈ 3.3
			// degrees.
			deltaRatio = currMousePos.x - Input.mousePosition.x;
			player.eulerAngles += new Vector3(0, deltaRatio * Time.deltaTime * rotateRate, 0);
			currMousePos = Input.mousePosition;

		}else if(deltaRatio > 0){

			// After release, the delta shrinks toward 0 by 100 per second without crossing it; for
			// example, 20 runs out in 0.2 seconds.
			deltaRatio = Mathf.Max(deltaRatio - easeOutRate*Time.deltaTime, 0);
			player.eulerAngles += new Vector3(0, deltaRatio * Time.deltaTime * rotateRate, 0);

		}else if(deltaRatio < 0){

			deltaRatio = Mathf.Min(deltaRatio + easeOutRate*Time.deltaTime, 0);
			player.eulerAngles += new Vector3(0, deltaRatio * Time.deltaTime * rotateRate, 0);

		}

	}

	// Public.

	public bool CheckUnlockedMove2(){

		Dictionary<CPController, AttackData> unlockedMovesMap = new Dictionary<CPController, AttackData>();

		for(int i=0; i<players.Count; ++i){

			
			// A null result means this level unlocks nothing.
			AttackData ad = attackListingData.CheckUnlockedAttackData(players[i].cdata.level);

			
			if (ad != null){
				
				unlockedMovesMap.Add(players[i], ad);
				
			}
			
		}

		_didUnlock = unlockedMovesMap.Count > 0;

		
		if (_didUnlock){
			gameObject.SetActive(true);

			// Stopping by name first keeps a repeated call from running two sequences at once.
			StopCoroutine("UnlockedPlayersMovesCoroutine");
			StartCoroutine("UnlockedPlayersMovesCoroutine", unlockedMovesMap);
			
		}else{

			// With nothing unlocked, the screen is skipped and control passes straight to stage
			// select.
			TransitionToStageSelectScreen();

		}
		
		return _didUnlock;

	}

	IEnumerator UnlockedPlayersMovesCoroutine(Dictionary<CPController, AttackData> unlockedMovesMap){
		
		// A Dictionary enumerates Keys and Values in matching order, so ads[i] belongs to
		// unlockedPlayers[i].
		List<AttackData> ads = new List<AttackData>(unlockedMovesMap.Values);
		List<CPController> unlockedPlayers = _unlockedPlayers = new List<CPController>(unlockedMovesMap.Keys);

		unlockedPlayers[0].SetSpecialAttackElementsLayer(25);
		cbattleManager.activePlayer.SetSpecialAttackElementsLayer(25);

		yield return StartCoroutine("PreUnlockedCoroutine");

		// If the first unlocked player is not the active one, it switches to that player and waits
		// until the switch completes.
		if(unlockedPlayers[0] != cbattleManager.activePlayer){
			cbattleManager.SwitchCharacterPersistent(unlockedPlayers[0]);
			while (cbattleManager.isSwitching){
				yield return null;
			}
		}

		for(int i=0; i<ads.Count; ++i){
			
			if(ads[i] != null){

				_unlockedCheckpointIndex = i;
				
				_onUnlockedCheckpoint = true;
				yield return StartCoroutine("UnlockedMoveCoroutine", 
				                            new KeyValuePair<CPController, AttackData>(unlockedPlayers[i], ads[i]));
				// Held here until the OK button calls OnClickOk.
				while(_onUnlockedCheckpoint){
					yield return null;
				}

				// The last entry needs no switch. Before other switches, every BoxCollider under
				// this object (inactive ones included) is disabled so no button works mid-switch,
				// then re-enabled.
				if(i < ads.Count-1){
					
					unlockedPlayers[i].StopUnlockedAnimation();

					BoxCollider[] btnColliders = gameObject.GetComponentsInChildren<BoxCollider>(true);

					for(int j=0; j<btnColliders.Length; ++j){
						btnColliders[j].enabled = false;
					}

					cbattleManager.SwitchCharacterPersistent(unlockedPlayers[i+1]);
					while (cbattleManager.isSwitching){
						yield return null;
					}

					for(int j=0; j<btnColliders.Length; ++j){
						btnColliders[j].enabled = true;
					}
				}
				
			}	
			
		}
		
		// Unsubscribes before leaving, so later presses no longer rotate a character.
		invisibleButton.onPress -= OnPressRotateCharacter;
		
		TransitionToStageSelectScreen();
	}
	
	// IEnumerator.
	
	// Controls the transition from the end screen (camera and UI stuff) to the unlocked moves screen.	
	IEnumerator PreUnlockedCoroutine(){
		
		audioManager.play_bgm ("Audio/BGM/Gangster10", true, true);

		player.SetControllersEnabled(false);
		JoyStickController.instance.EnableAll(false);

		fixCameraFollow.enabled = false;
		fixCameraFollow.target = player.transform;
		fixCameraFollow.SetDifference(EndScreenManager.instance.fixCameraFollow.difference);
		fixCameraFollow.transform.position = EndScreenManager.instance.fixCameraFollow.transform.position;

		StaticUtilities.CopyTransformValues(fixCameraFollow.transform, EndScreenManager.instance.fixCameraFollow.transform);


		float t = 0;
		float dur = 0.6f;

		Vector3 fcfOrigPos = fixCameraFollow.transform.position;

		// Over 0.6 seconds, the follow offset lerps toward zero while the black cover fades in.
		while((t += Time.deltaTime) <= dur){
			fixCameraFollow.SetDifference(Vector3.Lerp(fcfOrigPos, Vector3.zero, t/dur));
			blackCoverSprite.alpha = Mathf.Lerp(0, 1, t/dur);
			
			yield return new WaitForEndOfFrame();
		}

		// The loop exits once t passes dur, before a full-opacity frame is drawn, so alpha is set
		// to exactly 1 here.
		blackCoverSprite.alpha = 1;

	}

	IEnumerator UnlockedMoveCoroutine(KeyValuePair<CPController, AttackData> kv){

		CPController player = kv.Key;
		AttackData ad = kv.Value;

		// Removed during the intro animation so dragging cannot rotate mid-transition. Removing
		// before re-adding at the end also prevents a double subscription.
		invisibleButton.onPress -= OnPressRotateCharacter;
		player.SetUnlockedAnimation(ad);

		labelMap["message"].text = player.cdata.userName + " Unlocked a New Move!";

		labelMap["name"].text = ad.name;
		// A multiplier of 1 gives white and 3 gives red; 2.0 gives halfway and the text "200%".
		// The outline alpha uses the same ratio, clamped to 0..1.
		labelMap["strength"].color = Color.Lerp(Color.white, Color.red, (ad.attackMultiplier-1) / 2);
		labelMap["strength"].text = (ad.attackMultiplier * 100)+"%";
		labelMap["description"].effectColor = new Color(0, 0.21568628f, 1, Mathf.Clamp01((ad.attackMultiplier-1) / 2));
		labelMap["description"].text = ad.description;
		labelMap["technique"].text = ad.attackNatureWithSpace;



		float t = 0;
		float dur = 1;

		Vector3 fcfOrigPos = fixCameraFollow.transform.position;
		Vector3 rotationOrig = player.eulerAngles;

		audioManager.play_sfx("Audio/SFX2.0/Skill Unlock", false);

		// Only the first entry runs the rotate and fade-in intro. Later entries snap rotation to
		// zero and retype the labels.
		if(_unlockedCheckpointIndex != 0){

			
			player.eulerAngles = Vector3.zero;

			foreach(KeyValuePair<string, UILabel> kv2 in labelMap){
			
					switch(kv2.Key){
					case "name":
					case "message":
					case "strength":
					case "description":
					case "technique":
						
						// These are started without waiting, so all five labels type at once and
						// this method continues.
						StartCoroutine("StartTypeWriterEffectCoroutine", kv2.Value);
						
						break;
					}
				
			}

		}else{

			while((t += Time.deltaTime) <= dur){
				
				player.eulerAngles = Vector3.Lerp(rotationOrig, Vector3.zero, t/dur);

				yield return new WaitForEndOfFrame();

			}

			t = 0;

			while((t += Time.deltaTime) <= dur / 2){
				yield return new WaitForEndOfFrame();
			}

			StaticUtilities.SetGameObjectActive(unlockedMovesCameraTrans, true);

			for(int i=0; i<widgets.Count; ++i){
				StaticUtilities.SetGameObjectActive(widgets[i], true);
			}

			t = 0;

			while((t += Time.deltaTime) <= dur){

				for(int i=0; i<widgets.Count; ++i){

					// The shade sprite's lerp factor is scaled by 10/255, so it only reaches about
					// 0.04 alpha while the other widgets approach 1.
					float maxAlpha = shadeSprite != widgets[i] ? 1 : 10.0f/255;
					widgets[i].alpha = Mathf.Lerp(0, 1, maxAlpha * t / dur);

				}

				yield return new WaitForEndOfFrame();
				
			}
		}

		invisibleButton.onPress += OnPressRotateCharacter;

	}
	
	protected IEnumerator StartTypeWriterEffectCoroutine(UILabel lbl){
		
		float t = 0;
		float dur = 0.5f; // t
		
		string txt = lbl.text;
		int txtCount = txt.Length;
		
		while((t += Time.deltaTime) < dur){
			
			// Shows a prefix of length floor(t/dur × length). For a 10-character text at t = 0.25,
			// that is 5 characters.
			lbl.text = txt.Substring(0, Mathf.FloorToInt(Mathf.Clamp01(t/dur) * txtCount) );
			
			yield return new WaitForEndOfFrame();
		}
		
		// The loop ends before t reaches dur, so the full text is restored explicitly.
		lbl.text = txt;
		
	}
	
	
	// Invoked via button.
	
	public void OnClickOk(){
		
		// Releases the wait in UnlockedPlayersMovesCoroutine so the sequence moves on.
		_onUnlockedCheckpoint = false;


	}
	
	
	// Private.

	void TransitionToStageSelectScreen(){

		// Deactivating this object also stops the coroutines it is running.
		gameObject.SetActive(false);

		EndScreenManager.instance.StartStageSelectTransition();
	}


}
