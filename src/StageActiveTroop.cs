/*
 * Fills one results row with a troop member's name, icon and level. When the member leveled up,
 * the arrow and the new level are revealed after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageActiveTroop : MonoBehaviour{

	public UI2DSprite icon;
	public UILabel name;
	public UILabel levelFrom;
	public UI2DSprite levelUpArrow;
	public UILabel levelTo;

	CharacterData cdata;

	public void UpdateElement(CharacterData cdata, float levelUpDelay = 0.8f) {
		this.cdata = cdata;
		name.text = cdata.userName;

		// Minion sprites are chosen by slot. Index 0 becomes 1, stays unflipped and loads
		// minion_small_02, while index 11 becomes 12, is mirrored and wraps to minion_small_01.
		int index = Mathf.Clamp(cdata.index + 1, 1, 12);
		bool flip = index % 2 == 0;
		int wrappedIndex = index % 12;

		if(cdata.modelName.Contains("Minion")) {
			icon.transform.localScale = new Vector3(flip ? -1 : 1, 1, 1);
			icon.sprite2D = Resources.Load<Sprite>("Sprites/UI3.0/EditTeam/Minion/minion_small_" + (wrappedIndex + 1).ToString("00"));
		} else {
			icon.sprite2D = Resources.Load<Sprite>("Sprites/UI3.0/EditTeam/avatar_" + CharacterListingData.instance.GetCharacterModelName(cdata.modelName));
		}

		if (cdata.didLevelUp) {
			StartCoroutine(AnimateLevelUp(levelUpDelay));
			// On a level-up the old level shows at once, and AnimateLevelUp shows the arrow and
			// the new level later.
			levelFrom.text = cdata.prevLevel.ToString();
		} else {
			levelUpArrow.gameObject.SetActive(false);
			levelTo.gameObject.SetActive(false);
			levelFrom.text = cdata.level.ToString();
		}
	}

	IEnumerator AnimateLevelUp(float levelUpDelay) {
		// The arrow appears after levelUpDelay seconds, and the new level appears 0.2 s after
		// that.
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(levelUpDelay));

		levelUpArrow.gameObject.SetActive(true);
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.2f));

		levelTo.gameObject.SetActive(true);
		levelTo.text = cdata.level.ToString();
	}
}
