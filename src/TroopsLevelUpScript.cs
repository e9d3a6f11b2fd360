/*
 * Presents the post-battle troop panel: Show slides it in, fills up to four slots from the battle
 * manager's field members, then reveals the continue button and punches its label. Members past
 * the fourth go on a second page that Continue swaps in, sliding the old slots out to the right
 * and the new ones in from the right. After the last page, Continue asks the unlocked-moves
 * controller whether to close the panel and deactivates this object, while Hide slides the panel
 * out on its own. CheckIfAFieldMemberLeveledUp lets callers ask whether any field member gained a
 * level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DynamicTextArcade;

public class TroopsLevelUpScript : MonoBehaviour {

	public Transform troopsLevelUpPanel;

	public GameObject continueButton;
	public Collider continueButtonLabel;

	/// <summary>
	/// Slot views filled by index from the field member list; the list needs at least one slot per
	/// field member, since the second page indexes it up to the member count.
	/// </summary>
	public List<StageActiveTroop> stageActiveTroops = new List<StageActiveTroop>();

	private PlayerDataController _pdataController;
	protected PlayerDataController pdataController { get { return _pdataController ?? (_pdataController = PlayerDataController.instance); }}

	/// <summary>
	/// Member count stored by UpdateTroops; the second page reuses it to know how many first-page
	/// slots to clear.
	/// </summary>
	int membersToShowCount;
	/// <summary>
	/// Set when there are more than four members and cleared as the second page starts, so the
	/// click after that page takes the closing path.
	/// </summary>
	bool hasNextBatch;

	UnlockedMovesController _unlockedMovesController;
	public UnlockedMovesController unlockedMovesController {
		get {
			if (_unlockedMovesController == null) {
				_unlockedMovesController = CBattleManager.GetInstance().unlockedMovesController;
			}
			return _unlockedMovesController;
		}
	}

	private AudioManager _audioManager;
	public AudioManager audioManager { get { return _audioManager ?? (_audioManager = AudioManager.instance); }}

	public void Show() {
		StartCoroutine("_Show");
	}

	IEnumerator _Show() {
		troopsLevelUpPanel.gameObject.SetActive(true);
		continueButtonLabel.gameObject.SetActive(false);
		// MoveFrom starts the panel at x 460 and tweens it back to its placed position over 0.5s;
		// the label appears 0.3s after the button.
		iTween.MoveFrom(troopsLevelUpPanel.gameObject, iTween.Hash("x", 460, "time", 0.5f));
		UpdateTroops();
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.8f));
		continueButton.SetActive(true);
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.3f));
		continueButtonLabel.gameObject.SetActive(true);
		iTween.PunchScale(continueButtonLabel.gameObject, Vector3.one * 0.5f, 0.5f);
	}

	public void Hide() {
		StartCoroutine("_Hide");
	}

	IEnumerator _Hide() {
		iTween.MoveTo(troopsLevelUpPanel.gameObject, iTween.Hash("x", 460, "time", 0.5f));
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.6f));
		troopsLevelUpPanel.gameObject.SetActive(false);
	}

	void UpdateTroops() {
		membersToShowCount = CBattleManager.GetInstance().GetFieldMembers().Count;
		hasNextBatch = membersToShowCount > 4 ? true : false;
		// Example: six members set hasNextBatch and fill slots 0 to 3, while slots 4 and 5 wait
		// for UpdateTroopsNextBatch.
		for (int i=0; i < Mathf.Min(membersToShowCount, 4); i++) {
			stageActiveTroops[i].gameObject.SetActive(true);
			stageActiveTroops[i].UpdateElement(CBattleManager.GetInstance().GetFieldMembers()[i].cdata, 0.8f);
		}
	}

	IEnumerator UpdateTroopsNextBatch() {
		hasNextBatch = false;
		// Turning off the label's collider blocks Continue clicks until the swap ends, 0.3s for
		// the slide out plus 0.7s for the slide in.
		EnableContinueButton(false);
		for (int i=0; i < Mathf.Min(membersToShowCount, 4); i++) {
			HideTroop(stageActiveTroops[i].transform);
		}
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.3f));
		for (int i=0; i < Mathf.Min(membersToShowCount, 4); i++) {
			stageActiveTroops[i].gameObject.SetActive(false);
		}
		for (int i=4; i < CBattleManager.GetInstance().GetFieldMembers().Count; i++) {
			stageActiveTroops[i].gameObject.SetActive(true);
			stageActiveTroops[i].UpdateElement(CBattleManager.GetInstance().GetFieldMembers()[i].cdata, 0.4f);
			ShowTroop(stageActiveTroops[i].transform);
		}
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.7f));
		EnableContinueButton(true);
	}

	public void ShowTroop(Transform t) {
		// MoveFrom starts the slot 500 units right of its current local x and brings it back in
		// 0.3s; HideTroop moves it out to that same offset.
		iTween.MoveFrom(t.gameObject, iTween.Hash("x", t.localPosition.x + 500, "time", 0.3f, "islocal", true));
	}

	public void HideTroop(Transform t) {
		iTween.MoveTo(t.gameObject, iTween.Hash("x", t.localPosition.x + 500, "time", 0.3f, "islocal", true));
	}

	public bool CheckIfAFieldMemberLeveledUp() {
		for (int i=0; i < CBattleManager.GetInstance().GetFieldMembers().Count; i++) {
			if (CBattleManager.GetInstance().GetFieldMembers()[i].cdata.didLevelUp) {
				return true;
			}
		}
		return false;
	}

	public void OnClickContinue() {
		audioManager.play_sfx("Audio/SFX/Button1", false);
		// A fifth and later member are shown first; then the panel is hidden only when
		// CheckUnlockedMove2 returns true, and this script's own object is deactivated either way.
		if (hasNextBatch) {
			StartCoroutine(UpdateTroopsNextBatch());
			return;
		}
		if (unlockedMovesController.CheckUnlockedMove2()) {
			troopsLevelUpPanel.gameObject.SetActive(false);
		}
		gameObject.SetActive(false);
	}

	private void EnableContinueButton(bool enabled) {
		continueButtonLabel.enabled = enabled;
	}
}
