/*
 * Shows the three tutorial overlays (HP and special meters, controls, combo) and turns reported
 * progress into percentage labels. Each overlay pauses the game with Time.timeScale 0 and keeps
 * its full-screen background collider off for a one-second wait, so an early tap cannot skip it,
 * and clicks on that background step through the pages by counter. Closing the controls or combo
 * explanation resumes time and calls TutorialManager.StartControlsDemo to give input back, while
 * TutorialManager feeds progress in through the Update*Count methods.
 */
using UnityEngine;
using System.Collections;

public class TutorialPopup : MonoBehaviour {

	public static TutorialPopup instance;

	public GameObject hpSpecialTutorial;
	public GameObject hpMeter;
	public GameObject specialMeter;
	public BoxCollider hpSpecialTutorialBackground;
	/// <summary>
	/// Counts HP/special clicks: 0 switches to the special meter page and 1 closes the overlay; it
	/// is never reset, so a later showing closes on the first click.
	/// </summary>
	int hpSpecialTutorialCounter;

	int comboTutorialCounter;

	public GameObject controlsTutorial;
	public GameObject movementControlLabel;
	public GameObject movementController;
	public GameObject attackControlLabel;
	public GameObject attackController;
	public GameObject blockControlLabel;
	public GameObject blockController;
	public GameObject controlsLabel;
	public UILabel movementCountLabel;
	public UILabel attackCountLabel;
	public UILabel blockCountLabel;
	public BoxCollider controlsTutorialBackground;
	int moveCount;
	int moveCountOld;
	int attackCount;
	int attackCountOld;
	int blockCount;
	int blockCountOld;

	public GameObject comboTutorial;
	public GameObject comboExplanation1;
	public GameObject comboExplanation2;
	public GameObject comboExplanation3;
	public GameObject comboMovementControlLabel;
	public GameObject comboMovementController;
	public GameObject comboAttackControlLabel;
	public GameObject comboAttackController;
	public GameObject comboControlsLabel;
	public UILabel comboAttackCountLabel;
	public BoxCollider comboTutorialBackground;
	int comboAttackCount;
	int comboAttackCountOld;

	void Awake() {
		// Every Awake makes this the instance, replacing an earlier one rather than destroying it.
		if (instance == null || instance != this) {
			instance = this;
		}
	}

	public void ShowHPTutorial() {
		Time.timeScale = 0;
		hpSpecialTutorial.SetActive(true);
		hpSpecialTutorialBackground.enabled = false;
		hpMeter.SetActive(true);
		specialMeter.SetActive(false);
		StartCoroutine("_ShowHPTutorial");
	}

	IEnumerator _ShowHPTutorial() {
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1f));
		hpSpecialTutorialBackground.enabled = true;
	}

	public void ShowSpecialTutorial() {
		hpSpecialTutorialBackground.enabled = false;
		hpMeter.SetActive(false);
		specialMeter.SetActive(true);
		StartCoroutine("_ShowSpecialTutorial");
	}

	IEnumerator _ShowSpecialTutorial() {
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1f));
		hpSpecialTutorialBackground.enabled = true;
	}

	public void OnClickHPSpecialTutorial() {
		if (hpSpecialTutorialCounter == 1) {
			Time.timeScale = 1;
			hpSpecialTutorial.SetActive(false);
			// ShowControlsTutorial sets the time scale back to 0 right after it was set to 1, so
			// play stays frozen into the controls page.
			ShowControlsTutorial();
		}
		else {
			ShowSpecialTutorial();
			hpSpecialTutorialCounter++;
		}
	}

	public void ShowControlsTutorial() {
		Time.timeScale = 0;
		controlsTutorial.SetActive(true);
		controlsTutorialBackground.enabled = false;
		StartCoroutine("_ShowControlsTutorial");
	}

	IEnumerator _ShowControlsTutorial() {
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1f));
		controlsTutorialBackground.enabled = true;
	}

	public void HideControlsTutorial() {
		controlsTutorial.SetActive(false);
	}

	public void UpdateMoveCount(float value) {
		moveCountOld = moveCount;
		// Value is already a percent: 42.7 shows 42%, and anything above 100 clamps to 100 and
		// turns the label green, a colour that is never set back.
		moveCount = (int)(Mathf.Clamp((value / 100), 0, 1) * 100);
		movementCountLabel.text = moveCount + "%";
		if (moveCount == 100) {
			movementCountLabel.color = Color.green;
		}
	}

	public void UpdateAttackCount(int value) {
		attackCountOld = attackCount;
		// Progress counts toward 9 attacks: 3 gives (int)(0.333 × 100) = 33%, and 9 or more gives
		// 100%.
		attackCount = (int)(Mathf.Clamp((value / 9f), 0, 1) * 100);
		// Stopping every iTween on this object keeps two count tweens from writing at once; the
		// new tween starts from the previous target rather than the number on screen.
		iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, iTween.Hash("from", attackCountOld, "to", attackCount, "time", 0.5f, "easetype", iTween.EaseType.linear, "onupdate", "_UpdateAttackCount"));
	}

	public void UpdateBlockCount(float value) {
		blockCountOld = blockCount;
		blockCount = (int)(Mathf.Clamp((value / 100), 0, 1) * 100);
		blockCountLabel.text = blockCount + "%";
		if (blockCount == 100) {
			blockCountLabel.color = Color.green;
		}
	}

	/// <summary>
	/// iTween passes floats here; the label shows whole percents.
	/// </summary>
	void _UpdateAttackCount(float count) {
		int value = (int)count;
		attackCountLabel.text = value + "%";
		if (value == 100) {
			attackCountLabel.color = Color.green;
		}
	}

	public void OnClickControlsTutorial() {
		Time.timeScale = 1;
		// The explanation art and background go away and only the three percentage labels stay, so
		// the player can play while watching progress.
		movementController.SetActive(false);
		attackController.SetActive(false);
		blockController.SetActive(false);
		controlsLabel.SetActive(false);
		controlsTutorialBackground.gameObject.SetActive(false);
		movementCountLabel.gameObject.SetActive(true);
		attackCountLabel.gameObject.SetActive(true);
		blockCountLabel.gameObject.SetActive(true);
		TutorialManager.instance.StartControlsDemo();
	}

	/// COMBO

	public void ShowComboTutorial() {
		Time.timeScale = 0;
		// Pages are set explicitly so page 1 shows whichever page was left on before; the same
		// pause and one-second lock as the other overlays follow.
		comboExplanation1.SetActive(true);
		comboExplanation2.SetActive(false);
		comboExplanation3.SetActive(false);
		comboTutorial.SetActive(true);
		comboTutorialBackground.enabled = false;
		StartCoroutine("_ShowComboTutorial");
	}

	IEnumerator _ShowComboTutorial() {
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1f));
		comboTutorialBackground.enabled = true;
	}

	public void ShowComboTutorial2() {
		comboExplanation1.SetActive(false);
		comboExplanation2.SetActive(true);
		comboExplanation3.SetActive(false);
		comboTutorialBackground.enabled = false;
		StartCoroutine("_ShowComboTutorial2");
	}

	IEnumerator _ShowComboTutorial2() {
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1f));
		comboTutorialBackground.enabled = true;
	}

	public void HideComboTutorial() {
		comboTutorial.SetActive(false);
	}

	public void UpdateComboCount(int value) {
		comboAttackCountOld = comboAttackCount;
		// Combo progress also counts toward 9: 6 gives (int)(0.667 × 100) = 66%.
		comboAttackCount = (int)(Mathf.Clamp((value / 9f), 0, 1) * 100);
		iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, iTween.Hash("from", comboAttackCountOld, "to", comboAttackCount, "time", 0.5f, "easetype", iTween.EaseType.linear, "onupdate", "_UpdateComboCount"));
	}

	void _UpdateComboCount(float count) {
		int value = (int)count;
		comboAttackCountLabel.text = value + "%";
		if (value == 100) {
			comboAttackCountLabel.color = Color.green;
		}
	}

	public void OnClickComboTutorial() {
		// The first background click (counter 0) moves to page 2; the second resumes time, shows
		// page 3 with the live counter, and returns joystick control.
		if (comboTutorialCounter == 1) {
			Time.timeScale = 1;
			comboExplanation1.SetActive(false);
			comboExplanation2.SetActive(false);
			comboExplanation3.SetActive(true);
			comboMovementController.SetActive(false);
			comboAttackController.SetActive(false);
			comboControlsLabel.SetActive(false);
			comboTutorialBackground.gameObject.SetActive(false);
			comboAttackCountLabel.gameObject.SetActive(true);
			TutorialManager.instance.StartControlsDemo();
		}
		else {
			comboTutorialCounter++;
			ShowComboTutorial2();
		}
	}
}
