/*
 * Main-menu button behaviour. Each button carries a buttonID chosen in the inspector, and OnClick
 * dispatches on it through one if/else chain. Most branches play a click sound and then open or
 * close panels through MainMenuManager's flags and popups (editTeamIsActive,
 * upgradesPanelIsActive, newTroopsIsActive, isAnimating, canSetFocus), or they forward to
 * AudioManager, TeamManager or the stats upgrade controller. The purchase helpers read amounts
 * from child object names and change PlayerDataController's gold and cash. The edit-team exit
 * confirmation splits its work between two popup callbacks that share the willExitWithoutSaving
 * flag.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public class MainMenuButtonScript:MonoBehaviour {

	protected PlayerDataController pdataController {
		get {
			// Looks up PlayerDataController.instance on first use and caches it.
			return _pdataController ?? (_pdataController = PlayerDataController.instance);
		}
	}
	private PlayerDataController _pdataController;

	/// <summary>
	/// Unity serializes enum fields by their numeric value. Inserting a member anywhere but the end
	/// would shift the IDs already saved on scene buttons.
	/// </summary>
	public enum Buttons{
		NULL=0,
		FIGHT,
		SETTINGS,
		ATTACK_UP,
		DEFENSE_UP,
		HEALTH_UP,
		STAMINA_UP,
		CASH,
		GOLD,
		GAME_CENTER,
		SFX_ON,
		SFX_OFF,
		BGM_ON,
		BGM_OFF,
		VIBRATION_ON,
		VIBRATION_OFF,
		DISCONNECT_FB,
		DELETE_DATA,
		CLOSE_SETTINGS,
		UPGRADE,
		SCROLL_UP,
		SCROLL_DOWN,
		CLOSE_UPGRADE,
		CLOSE_STORE,
		EDIT_TEAM,
		CLOSE_EDIT_TEAM,
		SAVE_EDIT_TEAM,
		NEW_TROOP,
		CLOSE_NEW_TROOP,
		BUY_GOLD,
		BUY_BUCKS,
		UPGRADE_ARROW_LEFT,
		UPGRADE_ARROW_RIGHT,
		BRAVERY_UP,
		LOYALTY_UP
	}


	public MainMenuButtonScript.Buttons buttonID;
	
	/// <summary>
	/// Set by the Yes callback and consumed by the popup-closed callback.
	/// </summary>
	private bool willExitWithoutSaving  = false;
	
	private PanelType type=PanelType.None;
	
	void Start () {
		Handheld.SetActivityIndicatorStyle (AndroidActivityIndicatorStyle.Large);
	}

	/// <summary>
	/// The first child's name must be a plain integer, because int.Parse throws on anything else.
	/// For example, a child named "500" adds 500 gold. The coroutine finishes immediately after the
	/// update.
	/// </summary>
	IEnumerator BuyGoldCoroutine(){
		pdataController.gold += int.Parse(transform.GetChild (0).name);
		yield break;
	}

	IEnumerator BuyCashCoroutine(){
		pdataController.cash += int.Parse(transform.GetChild (0).name);
		yield break;
	}

	/// <summary>
	/// Credits the purchased amount as gold and then unsubscribes itself, so one subscription pays
	/// out only once.
	/// </summary>
	void OnItemPurchased(Product product) {
		pdataController.gold += product.productAmount;
		UnityStoreKit.OnPurchaseSuccess -= OnItemPurchased;
	}

	void BuyCashWithGold(){
		// Non-digits are stripped from the names of children 0 and 2 first. For example, "x1000"
		// gives 1000 cash and "50g" gives 50 gold. A name with no digits leaves an empty string,
		// and Convert.ToInt32 throws FormatException on it.
		int cashAmount = System.Convert.ToInt32( System.Text.RegularExpressions.Regex.Replace (transform.GetChild (0).name, "[^0-9]", string.Empty));
		int goldAmount = System.Convert.ToInt32( System.Text.RegularExpressions.Regex.Replace (transform.GetChild (2).name, "[^0-9]", string.Empty));
		// With too little gold, neither balance changes.
		if (pdataController.gold >= goldAmount){
			pdataController.gold -= goldAmount;
			pdataController.cash += cashAmount;
		}
	}

	/// <summary>
	/// NGUI sends OnClick to the object whose collider was clicked. The NULL, SCROLL_UP and
	/// SCROLL_DOWN IDs match no branch and do nothing.
	/// </summary>
	void OnClick () {
		// BUY_GOLD and BUY_BUCKS packs buy through their StoreItemGold/StoreItemCash's own OnClick.
		if(buttonID == Buttons.SETTINGS){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			MainMenuManager.instance.ShowSettingsPopUp();
			MainMenuManager.instance.canSetFocus = false;
		} else if(buttonID == Buttons.CLOSE_SETTINGS){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			PromotionManager.instance.ResetTimer();
			MainMenuManager.instance.HideSettingsPopUp();
			MainMenuManager.instance.ShowObjects();
			MainMenuManager.instance.canSetFocus = true;
		} else if(buttonID == Buttons.GOLD){
			// Ignored during the tutorial and while the menu is animating. Setting isAnimating
			// before the store opens makes a second tap a no-op until something clears it.
			if (PlayerDataController.instance.isTutorial)
				return;
			
			if (MainMenuManager.instance.isAnimating){
				return;
			}
			
			MainMenuManager.instance.isAnimating = true;
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			if(MainMenuManager.instance.editTeamIsActive){
				MainMenuManager.instance.editTeamPopUp.SetActive(false);
			}
			// Edit team is hidden independently, but upgrades and new troops are hidden through
			// else-if. The panel flags are left set so that CLOSE_STORE can reopen the same panel.
			if(MainMenuManager.instance.upgradesPanelIsActive){
				MainMenuManager.instance.upgradesPanel.SetActive(false);
			}
			else if(MainMenuManager.instance.newTroopsIsActive){
				MainMenuManager.instance.newTroopsPopup.SetActive(false);
			}
			MainMenuManager.instance.storePopUp.SetActive(true);
			MainMenuManager.instance.ShowGold();
			MainMenuManager.instance.canSetFocus = false;
		}	else if(buttonID == Buttons.CASH){
			if (PlayerDataController.instance.isTutorial)
				return;
			
			if (MainMenuManager.instance.isAnimating){
				return;
			}
			
			MainMenuManager.instance.isAnimating = true;
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			if(MainMenuManager.instance.editTeamIsActive){
				MainMenuManager.instance.editTeamPopUp.SetActive(false);
			}
			
			if(MainMenuManager.instance.upgradesPanelIsActive){
				MainMenuManager.instance.upgradesPanel.SetActive(false);
			}
			else if(MainMenuManager.instance.newTroopsIsActive){
				MainMenuManager.instance.newTroopsPopup.SetActive(false);
			}
			MainMenuManager.instance.storePopUp.SetActive(true);
			MainMenuManager.instance.ShowBucks();
			MainMenuManager.instance.canSetFocus = false;
		}	else if(buttonID == Buttons.CLOSE_STORE){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			PromotionManager.instance.ResetTimer();
			MainMenuManager.instance.HideStorePopUp();
			HeaderScript.instance.UpdateCash();
			
			// Restores the first open panel in the order upgrades, edit team, new troops. With
			// none open, it shows the main menu objects.
			if(MainMenuManager.instance.upgradesPanelIsActive){
				MainMenuManager.instance.upgradesPanel.SetActive(true);
			} else if(MainMenuManager.instance.editTeamIsActive){
				MainMenuManager.instance.editTeamPopUp.SetActive(true);
			} else if(MainMenuManager.instance.newTroopsIsActive){
				MainMenuManager.instance.newTroopsPopup.SetActive(true);
			} else {
				MainMenuManager.instance.ShowObjects();
			}
			MainMenuManager.instance.canSetFocus = true;
		}else if(buttonID == Buttons.FIGHT){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			MainMenuManager.instance.ShowStageMapCoroutine();
			// The map point index is reset to -1 right after the stage map is requested.
			pdataController.latestMapPointIndex = -1;
		} else if(buttonID == Buttons.SFX_OFF){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			AudioManager.instance.setSFXOn(false);
		} else if(buttonID == Buttons.SFX_ON){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			AudioManager.instance.setSFXOn(true);
		} else if(buttonID == Buttons.BGM_OFF){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			AudioManager.instance.setBGMOn(false);
		} else if(buttonID == Buttons.BGM_ON){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			AudioManager.instance.setBGMOn(true);
		} else if(buttonID == Buttons.VIBRATION_OFF){
			// The vibration, game centre and disconnect IDs only play a sound here.
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
		} else if(buttonID == Buttons.VIBRATION_ON){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
		} else if(buttonID == Buttons.GAME_CENTER){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
		} else if(buttonID == Buttons.DISCONNECT_FB){
			AudioManager.instance.play_sfx("Audio/SFX/Beep", Vector3.zero, 1f);
		} else if(buttonID == Buttons.DELETE_DATA){
			AudioManager.instance.play_sfx("Audio/SFX/Beep", Vector3.zero, 1f);
			// Uses the Beep sound and goes through a confirmation rather than deleting directly.
			MainMenuManager.instance.DeleteDataConfirmation();
		} else if(buttonID == Buttons.ATTACK_UP){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			MainMenuManager.instance.UpgradeStats(CharacterData.StatType.Attack);
		} else if(buttonID == Buttons.DEFENSE_UP){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			// DEFENSE_UP maps to the Defence stat type; the other stat buttons map to their
			// same-named types.
			MainMenuManager.instance.UpgradeStats (CharacterData.StatType.Defence);
		} else if(buttonID == Buttons.STAMINA_UP){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			MainMenuManager.instance.UpgradeStats (CharacterData.StatType.Stamina);
		} else if(buttonID == Buttons.HEALTH_UP){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			MainMenuManager.instance.UpgradeStats(CharacterData.StatType.Health);
		} else if(buttonID == Buttons.BRAVERY_UP){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			MainMenuManager.instance.UpgradeStats(CharacterData.StatType.Bravery);
		} else if(buttonID == Buttons.LOYALTY_UP){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			MainMenuManager.instance.UpgradeStats(CharacterData.StatType.Loyalty);
		}  else if(buttonID == Buttons.UPGRADE){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			if(MainMenuManager.instance.editTeamIsActive){
				MainMenuManager.instance.editTeamPopUp.SetActive(false);
			}
			// Edit team is hidden before the upgrade popup opens, and the header items are
			// re-enabled for it.
			MainMenuManager.instance.HideObjectsForUpgradePopup();
			HeaderScript.instance.EnableHeaderItems(true);
			MainMenuManager.instance.ShowUpgradePopUp();
			MainMenuManager.instance.canSetFocus = false;
		} else if(buttonID == Buttons.CLOSE_UPGRADE){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			PromotionManager.instance.ResetTimer();
			MainMenuManager.instance.HideUpgradePopUp();
			// Clears the recorded panel type so that no panel counts as open.
			MainMenuManager.instance.panelTpye = PanelType.None;
			MainMenuManager.instance.ShowObjects();
			MainMenuManager.instance.canSetFocus = true;
		} else if (buttonID == Buttons.EDIT_TEAM){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			MainMenuManager.instance.HideUpgradePopUp();
			HeaderScript.instance.EnableHeaderItems(true);
			MainMenuManager.instance.ShowEditTeamPopUp();
			MainMenuManager.instance.canSetFocus = true;
		} else if(buttonID == Buttons.CLOSE_EDIT_TEAM){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			TeamManager.instance.Save();
				
			// Models are reloaded only when Save set hasBeenSaved. The flag is cleared afterwards,
			// so a later close without changes does not reload them again.
			if (TeamManager.instance.hasBeenSaved){
				MainMenuManager.instance.ReloadModels();
				TeamManager.instance.hasBeenSaved = false;
			}
			PromotionManager.instance.ResetTimer();
			MainMenuManager.instance.editTeamIsActive = false;
			MainMenuManager.instance.editTeamPopUp.SetActive(false);
			MainMenuManager.instance.footer.SetActive(true);
			// Closing edit team returns to the upgrade popup rather than the main menu.
			MainMenuManager.instance.ShowUpgradePopUp();
			MainMenuManager.instance.canSetFocus = true;
		} else if(buttonID == Buttons.SAVE_EDIT_TEAM){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			TeamManager.instance.SaveChanges();
		} else if(buttonID == Buttons.NEW_TROOP){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			// NEW_TROOP and CLOSE_NEW_TROOP swap the same two popups in opposite directions.
			MainMenuManager.instance.ShowNewTroopsPopup();
			MainMenuManager.instance.HideEditTeamPopUp();
		} else if(buttonID == Buttons.CLOSE_NEW_TROOP){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			MainMenuManager.instance.ShowEditTeamPopUp();
			MainMenuManager.instance.HideNewTroopsPopup();
		} else if(buttonID == Buttons.UPGRADE_ARROW_LEFT){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			MainMenuManager.instance.statsUpgradeController.ChangeSelectedLeft();
		} else if(buttonID == Buttons.UPGRADE_ARROW_RIGHT){
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
			MainMenuManager.instance.statsUpgradeController.ChangeSelectedRight();
		}
	}
	
	
	
	/// <summary>
	/// The flag is set before the popup is hidden so that the closed callback can tell this Yes
	/// apart from other ways of closing.
	/// </summary>
	void OnClickEditTeamPopupExitConfirmationYes(){
		willExitWithoutSaving = true;
		GenericPopupManager.instance.HidePopup();
	}
	
	void OnPopupClosedEditTeamPopupExitConfirmation(){
		// Acts only after Yes and clears the flag straight away, so a later close without Yes
		// leaves the edit team popup as it is.
		if (willExitWithoutSaving){
			willExitWithoutSaving = false;
			PromotionManager.instance.ResetTimer();
			MainMenuManager.instance.HideEditTeamPopUp();
			MainMenuManager.instance.ShowObjects();
		}
	}
}
