/*
 * Daily reward that adds its serialized cash amount, refreshes the header, and shows a claim popup
 * titled from daysLoggedIn + 1.
 */
using UnityEngine;

public class DailyCashReward : DailyReward {
    [SerializeField]
    int cashReward;

    public override void ApplyReward() {
        pdataController.cash += cashReward;
        HeaderScript.instance.UpdateCash();

        // With daysLoggedIn at 0 the title reads "DAY 1".
        GenericPopupManager.instance.ShowDailyRewardClaimPopup("DAY " + (drm.daysLoggedIn + 1), 
            "Received $ " + cashReward, "Continue playing daily to get more rewards", 0.1f);
    }

}
