/*
 * Routes UI button clicks on the stage-select screen to the StageSelectScreenManagerV2 singleton.
 * Each button's buttonID picks one branch of OnClick. That branch checks the manager's flags
 * (enableClick, isAnimating, isMoving, isBetting, isShowingDistrict) before playing a click sound
 * and calling it. Purchase buttons instead add a currency amount, read from their first child's
 * name, to the player data singleton.
 */
using UnityEngine;
using System.Collections;

public class StageSelectButtonScriptV2 : MonoBehaviour {

	/// <summary>
	/// Unity serializes enum fields as integers, so reordering or inserting members changes which
	/// action already configured buttons trigger.
	/// </summary>
	public enum Button{
		PROCEED,
		BACK,
		LEFT,
		RIGHT,
		CASH,
		GOLD,
		CLOSE_STORE,
		ENEMY_LEFT,
		ENEMY_RIGHT,
		BET_INC,
		BET_DEC,
		BUY_GOLD,
		BUY_BUCKS,
		ATTACK_UP,
		DEFENSE_UP,
		HEALTH_UP,
		STAMINA_UP,
		UPGRADE_ARROW_LEFT,
		UPGRADE_ARROW_RIGHT,
		CLOSE_UPGRADE,
		LOYALTY_UP,
		BRAVERY_UP
	}
	private StageSelectScreenManagerV2 _stageSelectScreenManager;

	/// <summary>
	/// Looks up the manager singleton on first use and caches it.
	/// </summary>
	protected StageSelectScreenManagerV2 stageSelectScreenManager{get {return _stageSelectScreenManager ?? (_stageSelectScreenManager = StageSelectScreenManagerV2.instance);}}

	public Button buttonID;
	/// <summary>
	/// Branches are exclusive, so only the first matching buttonID runs. When its guard fails the
	/// click does nothing and plays no sound.
	/// </summary>
	void OnClick () {
		if (buttonID == Button.PROCEED && stageSelectScreenManager.enableClick) {
			AudioManager.instance.play_sfx("Audio/SFX/Button1");
			stageSelectScreenManager.Proceed();
		} else if (buttonID == Button.BACK && stageSelectScreenManager.enableClick && !stageSelectScreenManager.isAnimating) {
            // During the tutorial BACK is ignored.
            if (PlayerDataController.instance.isTutorial)
            {
                return;
            }
            AudioManager.instance.play_sfx("Audio/SFX/Button1");
            // BACK closes the topmost layer first: an open bet popup is hidden. Otherwise the
            // district popup is opened, and only when it is already showing does BACK leave for
            // the main menu.
            if (stageSelectScreenManager.isBetting)
            {
                stageSelectScreenManager.HideBetPopUp();
            }
            else if (!stageSelectScreenManager.isShowingDistrict)
            {
                stageSelectScreenManager.ShowDistrictPopUp();
            }
            else
            {
                // Clearing enableClick before leaving keeps PROCEED, BACK, CASH and GOLD from
                // acting during the return.
                stageSelectScreenManager.enableClick = false;
                stageSelectScreenManager.HideDistrictPopUp();
                stageSelectScreenManager.ReturnToMainMenu();
            }
		} else if (buttonID == Button.LEFT) {
			// dotIndex stays within 0 to pagePoints.Count-1, and CheckArrows runs after the index
			// changes but before Move. Example: with 3 pages at index 2, RIGHT does nothing.
			if(stageSelectScreenManager.dotIndex > 0 && !stageSelectScreenManager.isMoving){
				AudioManager.instance.play_sfx("Audio/SFX/Button1");
				stageSelectScreenManager.dotIndex--;
				stageSelectScreenManager.CheckArrows();
				stageSelectScreenManager.Move();
			}
		} else if (buttonID == Button.RIGHT) {
			if(stageSelectScreenManager.dotIndex < stageSelectScreenManager.pagePoints.Count-1 && !stageSelectScreenManager.isMoving){
				AudioManager.instance.play_sfx("Audio/SFX/Button1");
				stageSelectScreenManager.dotIndex++;
				stageSelectScreenManager.CheckArrows();
				stageSelectScreenManager.Move();
			}
		} else if (buttonID == Button.ENEMY_LEFT) {
			// Enemy browsing works only on main-mission points.
			if(stageSelectScreenManager.selectedPoint.isMainMission){
				AudioManager.instance.play_sfx("Audio/SFX/Button1");
				stageSelectScreenManager.selectedPoint.ShowPreviousEnemy();
			}
		} else if (buttonID == Button.ENEMY_RIGHT) {
			if(stageSelectScreenManager.selectedPoint.isMainMission){
				AudioManager.instance.play_sfx("Audio/SFX/Button1");
				stageSelectScreenManager.selectedPoint.ShowNextEnemy();
			}
		} else if (buttonID == Button.CASH && stageSelectScreenManager.enableClick && !stageSelectScreenManager.isAnimating) {
			// isAnimating is set before the store opens, which blocks BACK, CASH and GOLD while
			// the flag stays true.
			stageSelectScreenManager.isAnimating = true;
			AudioManager.instance.play_sfx("Audio/SFX/Button1");
			stageSelectScreenManager.storePopUp.SetActive(true);
			stageSelectScreenManager.ShowBucksItems();
		} else if (buttonID == Button.GOLD && stageSelectScreenManager.enableClick && !stageSelectScreenManager.isAnimating) {
			stageSelectScreenManager.isAnimating = true;
			AudioManager.instance.play_sfx("Audio/SFX/Button1");
			stageSelectScreenManager.storePopUp.SetActive(true);
			stageSelectScreenManager.ShowGoldItems();
		} else if (buttonID == Button.CLOSE_STORE) {
			AudioManager.instance.play_sfx("Audio/SFX/Button1");
			stageSelectScreenManager.HideStorePopUp();
			// The header cash display is refreshed after the store closes.
			HeaderScript.instance.UpdateCash();
		} else if (buttonID == Button.BET_INC) {
			AudioManager.instance.play_sfx("Audio/SFX/Button1");
			stageSelectScreenManager.IncreaseBetAmount();
		} else if (buttonID == Button.BET_DEC) {
			AudioManager.instance.play_sfx("Audio/SFX/Button1");
			stageSelectScreenManager.DecreaseBetAmount();
		} else if (buttonID == Button.BUY_GOLD) {
			// Purchase buttons play no click sound and have no enableClick guard.
			StopCoroutine("BuyGoldCoroutine");
			StartCoroutine("BuyGoldCoroutine");
		} else if (buttonID == Button.BUY_BUCKS) {
			StopCoroutine("BuyCashCoroutine");
			StartCoroutine("BuyCashCoroutine");
		} else if (buttonID == Button.ATTACK_UP) {
			AudioManager.instance.play_sfx("Audio/SFX/Button1");
			stageSelectScreenManager.UpgradeStats(CharacterData.StatType.Attack);
		} else if (buttonID == Button.DEFENSE_UP) {
			AudioManager.instance.play_sfx("Audio/SFX/Button1");
			stageSelectScreenManager.UpgradeStats(CharacterData.StatType.Defence);
		} else if (buttonID == Button.STAMINA_UP) {
			AudioManager.instance.play_sfx("Audio/SFX/Button1");
			stageSelectScreenManager.UpgradeStats(CharacterData.StatType.Stamina);
		} else if (buttonID == Button.HEALTH_UP) {
			AudioManager.instance.play_sfx("Audio/SFX/Button1");
			stageSelectScreenManager.UpgradeStats(CharacterData.StatType.Health);
        } else if (buttonID == Button.LOYALTY_UP)
        {
            AudioManager.instance.play_sfx("Audio/SFX/Button1");
            stageSelectScreenManager.UpgradeStats(CharacterData.StatType.Loyalty);
        }
        else if (buttonID == Button.BRAVERY_UP)
        {
            AudioManager.instance.play_sfx("Audio/SFX/Button1");
            stageSelectScreenManager.UpgradeStats(CharacterData.StatType.Bravery);
        }
        else if (buttonID == Button.UPGRADE_ARROW_LEFT) {
			AudioManager.instance.play_sfx("Audio/SFX/Button1");
			stageSelectScreenManager.statsUpgradeController.ChangeSelectedLeft();
		} else if (buttonID == Button.UPGRADE_ARROW_RIGHT) {
			AudioManager.instance.play_sfx("Audio/SFX/Button1");
			stageSelectScreenManager.statsUpgradeController.ChangeSelectedRight();
		} else if (buttonID == Button.CLOSE_UPGRADE) {
			AudioManager.instance.play_sfx("Audio/SFX/Button1");
			stageSelectScreenManager.EnableUpgradesPopup(false);
		}
	}

	IEnumerator BuyGoldCoroutine(){
		// The amount is the first child's name parsed as an integer, so a child named 500 adds
		// 500. int.Parse throws on a non-numeric name, and GetChild(0) throws when there is no
		// child. With no yield before it, the addition happens inside the StartCoroutine call.
		PlayerDataController.instance.gold += int.Parse(this.transform.GetChild(0).name);
		yield break;
	}

	IEnumerator BuyCashCoroutine(){
		PlayerDataController.instance.cash += int.Parse(this.transform.GetChild(0).name);
		yield break;
	}
}
