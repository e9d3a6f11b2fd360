/*
 * Applies a timed stat bonus when this day's box is claimed. It records the start time through
 * drm, shows the bonus indicator, refreshes the selected member's stats and opens the claim popup.
 */
using UnityEngine;

public class DailyStatReward : DailyReward
{
	[SerializeField]
	private float statBonus;
	[SerializeField]
	private UILabel statLabel;
	[SerializeField]
	private UILabel description;

	public override void ApplyReward()
	{
		// For example, a statBonus of 0.1 gives a multiplier of 1.1 and the popup text "10%".
		float multiplier = 1 + statBonus;
		PlayerDataController.instance.statBonusMultipler = multiplier;

		drm.SaveStatBonusStart();
		drm.bonusStatIndicator.gameObject.SetActive(true);

		MainMenuManager.instance.UpdateCharStat(MainMenuManager.instance.mainMenuSelectedMember);

		GenericPopupManager.instance.ShowDailyRewardClaimPopup("DAY " + (drm.daysLoggedIn + 1), "all stats have increased by " + statBonus * 100 + "% for 1 day", "Continue playing daily to get more rewards", 0.1f);
	}


}
