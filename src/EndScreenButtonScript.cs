/*
 * Runs the end-of-battle buttons and picks the action from substrings of the game object's name.
 * On the newest main-target stage, Continue advances the stored stage progress. It then shows the
 * player level-up popup, else the troops level-up popup, else a screen transition. Return may play
 * an ending dialog before going to stage select. Retry restarts the battle, and Proceed adds a
 * newly won character and resumes the win sequence.
 */
using UnityEngine;
using System.Collections;

public class EndScreenButtonScript: MonoBehaviour
{
	private PlayerDataController _pdataController;
	/// <summary>
	/// Both singletons are looked up on first use and cached afterwards.
	/// </summary>
	protected PlayerDataController pdataController { get { return _pdataController ?? (_pdataController = PlayerDataController.instance); } }

	private AudioManager _audioManager;
	public AudioManager audioManager { get { return _audioManager ?? (_audioManager = AudioManager.instance); } } 
	
	void Start ()
	{
		if(name.Contains("Retry")){
			gameObject.SetActive(!CBattleManager.GetInstance().postStage0);
		}
	}

	//Perform callback functions/co-routines here for individual buttons
	void OnClick ()
	{
		// Names are tested in this order, so an object whose name holds two keywords runs only the
		// first matching branch.
		if (name.Contains("Continue"))
		{
			if ( pdataController.matchType == PlayerDataController.MatchType.MainTarget && pdataController.isLatestStage ) {
				
				// Progress advances only below pages × 5 stages; with 3 pages, level 4 moves to 5
				// and flags a new district because 5 % 5 is 0, unless in GDAP mode.
				if ( pdataController.stageLevel < (StageSelectScreenManagerV2.instance.pagePoints.Count * 5) ) {
					if ( CBattleManager.GetInstance().postStage0 ) {
						pdataController.stageLevel = 0;
						pdataController.isNewDistrict = pdataController.isGDAPMode == false;
					} else {
						if ( ++ pdataController.stageLevel % 5 == 0 ) pdataController.isNewDistrict = pdataController.isGDAPMode == false;
					}
				}
					// Clamps to the last stage: with 3 pages, level 14 moves to 15, is then set
					// back to 14, and the new-district flag is cleared.
					if ( pdataController.stageLevel >= (StageSelectScreenManagerV2.instance.pagePoints.Count * 5) ) {
						pdataController.stageLevel = (StageSelectScreenManagerV2.instance.pagePoints.Count * 5) - 1;
						pdataController.isNewDistrict = false;
					}
			}
			
			EndScreenManager.instance.endScreen.SetActive(false);
			
				if( pdataController.matchType == PlayerDataController.MatchType.MatchFight){
					pdataController.dailyMatchTime = System.DateTime.Now; 
				}
			
			audioManager.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			
			// Popups take priority; these branches return without starting a screen transition.
			if (pdataController.didLevelUp)
			{
				LevelUpScript.instance.ShowLevelUp(PlayerDataController.instance.userLevel);
				EndScreenManager.instance.endScreen.SetActive(false);
				return;
			}
			else
			{
				if (EndScreenManager.instance.troopsLevelUpScript.CheckIfAFieldMemberLeveledUp())
				{
					EndScreenManager.instance.ShowTroopsLevelUpPopup();
					EndScreenManager.instance.endScreen.SetActive(false);	
					return;
				}
				else
				{
					if (CBattleManager.GetInstance().postStage0)
					{
						EndScreenManager.instance.StartMainMenuTransition();
					}
					else
					{
						//Go back to StageSelect screen.
						EndScreenManager.instance.StartStageSelectTransition();
					}
				}
			}
		}
		
		else if (name.Contains("Return"))
		{
			// Stopping by name before starting keeps one running copy when the button is clicked
			// again.
			StopCoroutine("ReturnToStageSelectCoroutine");
			StartCoroutine("ReturnToStageSelectCoroutine");
		}
		
		else if (name.Contains("Retry"))
		{
			audioManager.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			EndScreenManager.instance.StartRetryCoroutine();
			audioManager.stop_bgm(true);
		}
		
		else if (name.Contains("Proceed"))
		{
			pdataController.AddMember(EndScreenStatsPopupManager.instance.characterAddedData);
			pdataController.helperIndex = -1;	// reset
			EndScreenStatsPopupManager.instance.endScreenStatsPopup.SetActive(false);
			EndScreenManager.instance.StartWinCoroutine();
			
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
		}
	}
	
	IEnumerator ReturnToStageSelectCoroutine()
	{
		if( !pdataController.isGDAPMode && !PlayerDataController.instance.isStage0 ) {
			DialogManager.instance.StartEndingDialog(CBattleManager.GetInstance().activePlayer.isAlive, CBattleManager.GetInstance().GetEnemies()[0].cdata.characterName);
			// Polls once per frame until the dialog reports it has finished, so the transition
			// waits for it.
			while (!DialogManager.instance.didFinishEndingDialog) {
				yield return new WaitForEndOfFrame();
			}
		}
		pdataController.helperIndex = -1;
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
		TransitionManager.instance.TransitionTo("stageselect");
	}
}
