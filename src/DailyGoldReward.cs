/*
 * Daily reward that adds its serialized gold amount, refreshes the header, and shows a claim popup
 * titled from daysLoggedIn + 1.
 */
using UnityEngine;

public class DailyGoldReward : DailyReward {

    [SerializeField]
    int goldReward;

	public override void ApplyReward() {
		pdataController.gold += goldReward;
		HeaderScript.instance.UpdateCash();

        GenericPopupManager.instance.ShowDailyRewardClaimPopup("DAY " + (drm.daysLoggedIn + 1),
            "Received " + goldReward + " Gold", "Continue playing daily to get more rewards", 0.1f);
	}

}
