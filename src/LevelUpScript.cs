using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Level-up popup shown after a stage: first tap reveals stat gains, second tap hides it and moves
/// on to the troops popup or back to stage selection.
/// </summary>
public class LevelUpScript : MonoBehaviour 
{
	/// <summary>
	/// Only the first instance started is kept; later copies leave this pointing at the first.
	/// </summary>
	public static LevelUpScript instance;
	
	public UILabel LevelUpLabel;
	public UILabel CongratsLabel;
	public UILabel YouAreNowLabel;
	public UILabel LevelLabel;
	public UILabel CurrentLevelLabel;
	public UILabel MaxStatLabel;
	
	public UI2DSprite HeaderSprite;
	public UI2DSprite BodySprite;
	public UI2DSprite BackgroundShade;
	
	public List<UI2DSprite> Arrows = new List<UI2DSprite>();
	public List<UILabel> StatLabels = new List<UILabel>();
	public List<UILabel> FromLabels = new List<UILabel>();
	public List<UILabel> ToLabels = new List<UILabel>();
	
	private BoxCollider popupCollider;
	private bool didShowStats = false;
	
	private PlayerDataController _pDataController;
	protected PlayerDataController pDataController { get { return _pDataController ?? (_pDataController = PlayerDataController.instance); } }
	
	private AudioManager _audioManager;
	public AudioManager audioManager { get { return _audioManager ?? (_audioManager = AudioManager.instance); } }
	
	void Start()
	{
		if (instance == null)
		{
			instance = this;
		}
		
		popupCollider = this.gameObject.GetComponent<BoxCollider>();
		// Taps stay blocked until the intro animation finishes, so a tap cannot skip to the stats
		// before the labels have appeared.
		popupCollider.enabled = false;
	}
	
	void Update()
	{
#if UNITY_EDITOR
		// Editor-only shortcuts; a device's keyboard reaches neither.
		if (Input.GetKeyDown(KeyCode.RightBracket))
		{
			// Bracket keys raise the stored user level and replay the popup, so the level shown is
			// the incremented value.
			ShowLevelUp(++PlayerDataController.instance.userLevel);
		}
		if (Input.GetKeyDown(KeyCode.LeftBracket))
		{
			HideLevelUp();
		}
#endif
	}
	
	public void ShowLevelUp(int level)
	{
		StartCoroutine(ShowLevelUpCoroutine(level));
	}
	
	/// <summary>
	/// Each wait matches the tween it follows, so the labels appear one after another; shortening a
	/// wait makes the next label start before the previous one settles.
	/// </summary>
	IEnumerator ShowLevelUpCoroutine(int level)
	{
		// Joystick input is turned off for as long as the popup is up.
		JoyStickController.instance.EnableAll(false);
		
		BackgroundShade.alpha = 0;
		TweenAlpha.Begin(BackgroundShade.gameObject, 0.2f, 0.3f);
		yield return new WaitForSeconds(0.2f);
		
		LevelUpLabel.alpha = 1;
		iTween.ScaleFrom(LevelUpLabel.gameObject, iTween.Hash("scale", Vector3.one*3,
		                                                      "time", 0.2f,
		                                                      "easetype", iTween.EaseType.easeInQuad));
		yield return new WaitForSeconds(0.2f);
		
		audioManager.play_sfx("Audio/SFX2.0/Level up v3", false);
		
		TweenAlpha.Begin(HeaderSprite.gameObject, 0.3f, 0.9f);
		yield return new WaitForSeconds(0.1f);
		
		TweenAlpha.Begin(BodySprite.gameObject, 1.0f, 0.9f);
		CongratsLabel.alpha = 1;
		iTween.PunchScale(CongratsLabel.gameObject, Vector3.one*0.7f, 0.2f);
		yield return new WaitForSeconds(0.2f);
		
		YouAreNowLabel.alpha = 1;
		iTween.PunchScale(YouAreNowLabel.gameObject, Vector3.one*0.7f, 0.2f);
		yield return new WaitForSeconds(0.1f);
		LevelLabel.alpha = 1;
		iTween.PunchScale(LevelLabel.gameObject, Vector3.one*0.7f, 0.2f);
		yield return new WaitForSeconds(0.1f);
		
		CurrentLevelLabel.alpha = 1;
		CurrentLevelLabel.text = level.ToString();
		iTween.ScaleFrom(CurrentLevelLabel.gameObject, iTween.Hash("scale", Vector3.one*3,
		                                                      "time", 0.2f,
		                                                      "easetype", iTween.EaseType.easeInExpo));
		yield return new WaitForSeconds(0.2f);
		
		audioManager.play_sfx("Audio/SFX2.0/Level up number", false);
		
		yield return new WaitForSeconds(0.3f);
		
		// Enabled only after the final sound, which is what allows OnClick to advance to the
		// stats.
		popupCollider.enabled = true;
	}
	
	public void ShowStats()
	{
		StartCoroutine(ShowStatsCoroutine());
	}
	
	/// <summary>
	/// Fades the level labels out, moves them aside at a bigger size, then brings in the stat rows
	/// column by column: names, old values, arrows, new values.
	/// </summary>
	IEnumerator ShowStatsCoroutine()
	{
		// Values are filled in before anything fades in, so no stale numbers flash on screen.
		SetStats();
		
		TweenAlpha.Begin(CongratsLabel.gameObject, 0.4f, 0);
		TweenAlpha.Begin(YouAreNowLabel.gameObject, 0.4f, 0);
		TweenAlpha.Begin(LevelLabel.gameObject, 0.4f, 0);
		TweenAlpha.Begin(CurrentLevelLabel.gameObject, 0.4f, 0);
		yield return new WaitForSeconds(0.4f);
		
		LevelLabel.fontSize = 50;
		LevelLabel.transform.localPosition = new Vector3(135, 35.0f, 0);
		TweenAlpha.Begin(LevelLabel.gameObject, 0.2f, 1);
		CurrentLevelLabel.fontSize = 180;
		CurrentLevelLabel.transform.localPosition = new Vector3 (135, -67.0f, 0);
		TweenAlpha.Begin(CurrentLevelLabel.gameObject, 0.2f, 1);
		yield return new WaitForSeconds(0.2f);
		
		MaxStatLabel.alpha = 0;
		MaxStatLabel.gameObject.SetActive(true);
		TweenAlpha.Begin(MaxStatLabel.gameObject, 0.2f, 1);
		
		// Arrows, FromLabels and ToLabels are indexed by the StatLabels count, so each list needs
		// at least as many entries as StatLabels.
		for(int i =0; i<StatLabels.Count; i++)
		{
			StatLabels[i].alpha = 0;
			StatLabels[i].gameObject.SetActive(true);
			TweenAlpha.Begin(StatLabels[i].gameObject, 0.2f, 1);
			Arrows[i].gameObject.SetActive(false);
			FromLabels[i].gameObject.SetActive(false);
			ToLabels[i].gameObject.SetActive(false);
		}
		yield return new WaitForSeconds(0.2f);
		for(int i =0; i<StatLabels.Count; i++)
		{
			FromLabels[i].alpha = 0;
			FromLabels[i].gameObject.SetActive(true);
			TweenAlpha.Begin(FromLabels[i].gameObject, 0.2f, 1);
		}
		yield return new WaitForSeconds(0.2f);
		for(int i =0; i<StatLabels.Count; i++)
		{
			Arrows[i].alpha = 0;
			Arrows[i].gameObject.SetActive(true);
			TweenAlpha.Begin(Arrows[i].gameObject, 0.2f, 1);
		}
		yield return new WaitForSeconds(0.2f);
		for(int i =0; i<StatLabels.Count; i++)
		{
			ToLabels[i].alpha = 0;
			ToLabels[i].gameObject.SetActive(true);
			TweenAlpha.Begin(ToLabels[i].gameObject, 0.2f, 1);
		}
		
		yield return new WaitForSeconds(0.7f);
		// Taps are accepted again only after the last column has shown, roughly 1.5 seconds after
		// the stats began.
		popupCollider.enabled = true;
	}
	
	public void HideLevelUp()
	{
		StartCoroutine(HideLevelUpCoroutine());
	}
	
	/// <summary>
	/// Disables taps first so a second click during the fade cannot start another hide or return.
	/// </summary>
	IEnumerator HideLevelUpCoroutine()
	{
		popupCollider.enabled = false;
		yield return new WaitForEndOfFrame();
		
		TweenAlpha.Begin(LevelUpLabel.gameObject, 0.5f, 0);
		
		TweenAlpha.Begin(HeaderSprite.gameObject, 0.5f, 0);
		TweenAlpha.Begin(BodySprite.gameObject, 0.5f, 0);
		
		TweenAlpha.Begin(CongratsLabel.gameObject, 0.5f, 0);
		TweenAlpha.Begin(YouAreNowLabel.gameObject, 0.5f, 0);
		TweenAlpha.Begin(LevelLabel.gameObject, 0.5f, 0);
		TweenAlpha.Begin(CurrentLevelLabel.gameObject, 0.5f, 0);
		TweenAlpha.Begin(MaxStatLabel.gameObject, 0.5f, 0);
		for(int i =0; i<StatLabels.Count; i++)
		{
			StatLabels[i].alpha = 0;
			TweenAlpha.Begin(StatLabels[i].gameObject, 0.5f, 0);
			TweenAlpha.Begin(Arrows[i].gameObject, 0.5f, 0);
			TweenAlpha.Begin(FromLabels[i].gameObject, 0.5f, 0);
			TweenAlpha.Begin(ToLabels[i].gameObject, 0.5f, 0);
		}
		yield return new WaitForSeconds(0.5f);
		
		for(int i =0; i<StatLabels.Count; i++)
		{
			StatLabels[i].gameObject.SetActive(false);
			Arrows[i].gameObject.SetActive(false);
			FromLabels[i].gameObject.SetActive(false);
			ToLabels[i].gameObject.SetActive(false);
		}
		
		// Returns both level labels to the intro size and position that ShowStatsCoroutine
		// changed, so the next level-up starts from the same layout.
		LevelLabel.fontSize = 40;
		LevelLabel.transform.localPosition = new Vector3(-64, -95.0f, 0);
		CurrentLevelLabel.fontSize = 120;
		CurrentLevelLabel.transform.localPosition = new Vector3 (61, -67.0f, 0);
		MaxStatLabel.gameObject.SetActive(false);
		// Resetting this makes the next first tap show stats again rather than closing the popup.
		didShowStats = false;
	}
	
	/// <summary>
	/// First tap shows the stats; the next tap, accepted once the collider is enabled again, closes
	/// the popup.
	/// </summary>
	public void OnClick()
	{
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1.0f);
		
		if (didShowStats)
		{
			HideLevelUp();
			if (EndScreenManager.instance.troopsLevelUpScript.CheckIfAFieldMemberLeveledUp()){
				EndScreenManager.instance.ShowTroopsLevelUpPopup();
			} else {
				// Stopping the coroutine by name before restarting it keeps the ending dialog and
				// scene transition from running twice.
				StopCoroutine("ReturnCoroutine");
				StartCoroutine("ReturnCoroutine");
			}
		}
		else
		{
			didShowStats = true;
			popupCollider.enabled = false;
			ShowStats();
		}
	}
	void ReturnToStageSelect() {
		// postStage0 sends the player to the main menu instead of stage selection.
		if (CBattleManager.GetInstance().postStage0){
			EndScreenManager.instance.LeaveFightTo("MainMenu");
		} else {
			EndScreenManager.instance.LeaveFightTo("StageSelect");
		}
	}
	
	/// <summary>
	/// Outside GDAP mode the ending dialog plays first and the transition waits until it reports
	/// finished; the dialog takes the first entry of GetEnemies.
	/// </summary>
	IEnumerator ReturnCoroutine()
	{
		if (!pDataController.isGDAPMode) {
			DialogManager.instance.StartEndingDialog(CBattleManager.GetInstance().activePlayer.isAlive, CBattleManager.GetInstance().GetEnemies()[0].cdata.characterName);
			
			while (!DialogManager.instance.didFinishEndingDialog){
				yield return new WaitForEndOfFrame();
			}
			
		}
		
		ReturnToStageSelect();
	}
	
	void OnNewComboUnlockedPopupClosed()
	{
		ReturnToStageSelect();
	}
	
	/// <summary>
	/// A stat's displayed value is the per-level upgrade value at a level times that level; for
	/// example a value of 2.5 at level 4 shows 10. From uses userLevel - 1 and To uses userLevel,
	/// and at level 1 every From shows 0. The six label slots follow the order Attack, Defence,
	/// Health, Stamina, Loyalty, Bravery.
	/// </summary>
	void SetStats()
	{
		CharacterListingData cld = CharacterListingData.instance;
		
		FromLabels[0].text = Mathf.RoundToInt(cld.statDefaultsMap[CharacterData.StatType.Attack].GetUpgradeStatValue(pDataController.userLevel-1) * (pDataController.userLevel-1)).ToString();
		FromLabels[1].text = Mathf.RoundToInt(cld.statDefaultsMap[CharacterData.StatType.Defence].GetUpgradeStatValue(pDataController.userLevel-1) * (pDataController.userLevel-1)).ToString();
		FromLabels[2].text = Mathf.RoundToInt(cld.statDefaultsMap[CharacterData.StatType.Health].GetUpgradeStatValue(pDataController.userLevel-1) * (pDataController.userLevel-1)).ToString();
		FromLabels[3].text = Mathf.RoundToInt(cld.statDefaultsMap[CharacterData.StatType.Stamina].GetUpgradeStatValue(pDataController.userLevel-1) * (pDataController.userLevel-1)).ToString();
		FromLabels[4].text = Mathf.RoundToInt(cld.statDefaultsMap[CharacterData.StatType.Loyalty].GetUpgradeStatValue(pDataController.userLevel-1) * (pDataController.userLevel-1)).ToString();
		FromLabels[5].text = Mathf.RoundToInt(cld.statDefaultsMap[CharacterData.StatType.Bravery].GetUpgradeStatValue(pDataController.userLevel-1) * (pDataController.userLevel-1)).ToString();

		ToLabels[0].text = Mathf.RoundToInt(cld.statDefaultsMap[CharacterData.StatType.Attack].GetUpgradeStatValue(pDataController.userLevel) * (pDataController.userLevel)).ToString();
		ToLabels[1].text = Mathf.RoundToInt(cld.statDefaultsMap[CharacterData.StatType.Defence].GetUpgradeStatValue(pDataController.userLevel) * (pDataController.userLevel)).ToString();
		ToLabels[2].text = Mathf.RoundToInt(cld.statDefaultsMap[CharacterData.StatType.Health].GetUpgradeStatValue(pDataController.userLevel) * (pDataController.userLevel)).ToString();
		ToLabels[3].text = Mathf.RoundToInt(cld.statDefaultsMap[CharacterData.StatType.Stamina].GetUpgradeStatValue(pDataController.userLevel) * (pDataController.userLevel)).ToString();
		ToLabels[4].text = Mathf.RoundToInt(cld.statDefaultsMap[CharacterData.StatType.Loyalty].GetUpgradeStatValue(pDataController.userLevel) * (pDataController.userLevel)).ToString();
		ToLabels[5].text = Mathf.RoundToInt(cld.statDefaultsMap[CharacterData.StatType.Bravery].GetUpgradeStatValue(pDataController.userLevel) * (pDataController.userLevel)).ToString();
	}
}
