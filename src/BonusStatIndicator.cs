/*
 * On a click message, shows a red OK popup explaining the bonus stat.
 */
using UnityEngine;

public class BonusStatIndicator : MonoBehaviour {

	void OnClick() {
		ShowBonusStatPopup();
	}

	void ShowBonusStatPopup() {
		GenericPopupManager.instance.ShowGenericOKPopup("BONUS STAT", 
			"increases stat on all your troops\nby 10%", Color.red, 0.1f);
	}
}
