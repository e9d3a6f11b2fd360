/*
 * Drives the in-battle tutorial as a singleton that survives scene loads: it freezes player input,
 * asks TutorialPopup to show each lesson, records which lesson is running, and chains steps with
 * timed Invoke calls. The order is the HP explanation, the controls demo, a delayed hand-off to
 * the combo lesson, then a finished popup that is given StartSpawn to start enemy spawning through
 * the SpawnManager handed in by the game scene. EndTutorial clears the player's tutorial flag and
 * returns to the main menu half a second later.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour {

	public static TutorialManager instance;

	public bool isControlTutorialOngoing;
	public bool isComboTutorialOngoing;

	string currentScene { get { return Application.loadedLevelName; } }

	SpawnManager spawnManager;

	/// <summary>
	/// The first instance survives scene loads and any later copy is destroyed at once, so the
	/// flags and the spawn manager reference live on the first one.
	/// </summary>
	void Awake() {
		if (instance == null) {
			DontDestroyOnLoad(gameObject);
			instance = this;
		}
		else {
			DestroyImmediate(gameObject);
		}
	}

	public void EndTutorial() {
		PlayerDataController.instance.isTutorial = false;
		Invoke("ReturnToMainMenu", 0.5f);
	}

	void ReturnToMainMenu() {
		TransitionManager.instance.TransitionTo("mainmenu");
	}

	public void SetSpawnManagerFromGameScene(SpawnManager sm) {
		spawnManager = sm;
	}

	public void ExplainHeaderItems() {
	}

	public void ExplainStatsFrame() {
	}

	public void ExplainFightButton() {
	}

	public void ExplainEditTeamButton() {
	}

	public void ExplainActiveMembers() {
	}

	public void ExplainTeamEditing() {
	}

	public void ExplainSaving() {
	}

	public void ExplainNewRecruitButton() {
		
	}

	public void ExplainReserveTroops() {
	}

	public void ExplainRecruitButton() {
	}

	public void ExplainSellButton() {
		
	}

	public void ExplainUpgradeButton() {
		
	}

	public void ExplainUpgrade() {
		
	}

	public void ExplainAtkUpgradeButton() {
		
	}

	public void ExplainDistrict() {
		
	}

	public void ExplainMapPoint() {
		
	}

	public void ExplainProceedButton() {
		
	}

	public void ExplainHPBar() {
		JoyStickController.instance.gameObject.SetActive(false);
		// Field member 0 is treated as the controlled unit; its joystick component and the
		// on-screen joystick both stay off until StartControlsDemo turns them back on.
		CBattleManager.GetInstance().GetFieldMembers()[0].GetComponent<CJoystickController>().enabled = false;
		isControlTutorialOngoing = true;

		TutorialPopup.instance.ShowHPTutorial();
	}

	public void ExplainStaminaBar() {
		
	}

	public void ExplainControls() {
		TutorialPopup.instance.ShowControlsTutorial();
		isControlTutorialOngoing = true;
	}

	public void StartControlsDemo() {
		CBattleManager.GetInstance().GetFieldMembers()[0].GetComponent<CJoystickController>().enabled = true;
		JoyStickController.instance.gameObject.SetActive(true);
	}

	public void UpdateMoveCount(float value) {
		TutorialPopup.instance.UpdateMoveCount(value);
	}

	public void UpdateAttackCount(int value) {
		TutorialPopup.instance.UpdateAttackCount(value);
	}

	public void UpdateBlockCount(float value) {
		TutorialPopup.instance.UpdateBlockCount(value);
	}

	public void FinishControlsTutorial() {
		// The flag makes this run once per lesson even if progress reports keep calling it; the
		// hand-off then waits 2s, hides the popup, and opens the combo lesson 1s after that.
		if (isControlTutorialOngoing) {
			isControlTutorialOngoing = false;
			Invoke("_FinishControlsTutorial", 2f);
		}
	}

	void _FinishControlsTutorial() {
		TutorialPopup.instance.HideControlsTutorial();
		Invoke("ExplainCombo", 1f);
	}

	public void ExplainCombo() {
		JoyStickController.instance.gameObject.SetActive(false);
		CBattleManager.GetInstance().GetFieldMembers()[0].GetComponent<CJoystickController>().enabled = false;
		isComboTutorialOngoing = true;
		TutorialPopup.instance.ShowComboTutorial();
	}

	public void UpdateComboCount(int value) {
		TutorialPopup.instance.UpdateComboCount(value);
	}

	public void FinishComboTutorial() {
		if (isComboTutorialOngoing) {
			isComboTutorialOngoing = false;
			Invoke("_FinishComboTutorial", 2f);
		}
	}

	void _FinishComboTutorial() {
		TutorialPopup.instance.HideComboTutorial();
		// StartSpawn is handed to the popup; spawning needs SetSpawnManagerFromGameScene to have
		// run first.
		GenericPopupManager.instance.ShowPopup("TUTORIAL FINISHED\n\ncongratualtions on finishing the tutorial\nnow defeat remaining enemies to finish stage", null, null, StartSpawn, 0.3f);
	}

	public void StartSpawn() {
		spawnManager.Run();
	}

	public void ExplainRecruit() {
		
	}

	public void ExplainTroopLevelUp() {
		
	}
	
	public void ExplainUserLevelUp() {
		
	}
	
	public void ExplainNewCombo() {
		
	}
}
