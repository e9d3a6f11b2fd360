/*
 * Drives the main menu's hourly free cash, five-day login reward and sale promotion through
 * MainMenuSceneTest's helpers. The code under test reads the clock, so each test writes QUITTIME,
 * NEXT_LOGIN_DATE or STAT_BONUS_START into SaveData before EnterMainMenu. It then checks cash,
 * gold, saved counters and label text. EnterWithDailyReward and Claim share the daily field and
 * must be called in that order: the first leaves the popup shown, and the second closes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The main menu's rewards. The code reads DateTime.Now, so a test moves time by writing the
// saved dates before the scene starts.
public class MenuRewardsTests : MainMenuSceneTest {
	HourlyFreeCash hourly;

	/// <summary>
	/// Dates are stored as the string form of DateTime.ToBinary, a 64-bit value that holds both the
	/// ticks and the DateTimeKind.
	/// </summary>
	static void SaveDate(string key, DateTime date) {
		SaveData.instance.SetString(key, date.ToBinary().ToString());
	}

	/// <summary>
	/// Both helpers look up fields by their string names. Index 0 is the first day's box, the one
	/// the first claim pays.
	/// </summary>
	List<DailyReward> rewards { get { return Get<List<DailyReward>>(daily, "rewards"); } }
	static string Label(DailyReward r) { return Get<UILabel>(r, "rewardCollected").text; }

	// Enters the HQ on a day the login reward is due and waits for today's box.
	void EnterWithDailyReward(int daysLoggedIn, DateTime nextLoginDate) {
		// Cleared before EnterMainMenu, as every test here that checks the daily popup does.
		PlayerDataController.instance.isStage0 = false;
		SaveData.instance.SetInt("DAYS_LOGGED_IN", daysLoggedIn);
		// A NEXT_LOGIN_DATE of today makes the reward due now. Yesterday means a day was skipped,
		// as ASkippedDayRestartsAtDayOne shows.
		SaveDate("NEXT_LOGIN_DATE", nextLoginDate);
		EnterMainMenu();
		Assert.True(daily.isShown);
		Host.Run(1f);
	}

	void Claim() {
		daily.OnClickClaim();
		// Half a second lets the popup's closing run before isShown is checked.
		Host.Run(0.5f);
		Assert.False(daily.isShown);
	}

	[Fact]
	public void FreeCashPaysOnceAfterAnHourAndNotBefore() {
		// extra is set before EnterMainMenu so the lambda gets the scene root. It wires the
		// HourlyFreeCash child's timeLabel to TimeLabel and keeps the component in hourly for the
		// clicks below.
		extra = root => hourly = Set(Child<HourlyFreeCash>(root, "HourlyFreeCash"), "timeLabel", Child<UILabel>(root, "TimeLabel"));
		PlayerDataController.instance.stageLevel = 12;
		SaveData.instance.SetFloat("ELAPSEDTIME", 0f);
		// ELAPSEDTIME 0 plus a quit time 59 minutes back leaves the hour one minute short. The
		// first click therefore comes early, and the label still counts down.
		SaveDate("QUITTIME", DateTime.Now.AddMinutes(-59));
		EnterMainMenu();
		hourly.OnClickFreeCash();
		Assert.Equal(5000, PlayerDataController.instance.cash);
		Assert.StartsWith("COLLECT IN 00:", Get<UILabel>(hourly, "timeLabel").text);

		// Back from a pause that lasted past the hour.
		Host.Pause(true);
		// Rewriting QUITTIME during the pause adds two more minutes. 59 + 2 = 61 passes the hour,
		// so after one tick the label reads COLLECT NOW.
		SaveDate("QUITTIME", DateTime.Now.AddMinutes(-2));
		Host.Pause(false);
		Host.Tick();
		Assert.Equal("COLLECT NOW", Get<UILabel>(hourly, "timeLabel").text);
		// Cash goes from 5000 to 5300 across both clicks, a single 300 that the test's name reads
		// as one payment.
		hourly.OnClickFreeCash();
		hourly.OnClickFreeCash();
		Assert.Equal(5300, Reloaded().cash);
		Assert.Equal("5,300", mm.header.cash.text);
		Assert.True(popups.isShown);
	}

	[Fact]
	public void FirstClaimPaysDayOneAndTheNextDayOffersDayTwo() {
		PlayerDataController.instance.isStage0 = false;
		EnterMainMenu();
		Assert.True(daily.isShown);
		Host.Run(1f);
		Assert.Equal("CLAIM", Label(rewards[0]));
		// Two quick taps on the claim button claim once.
		var claim = Get<Collider>(rewards[0], "rewardCollectedCollider").gameObject.AddComponent<UIButton>();
		claim.onClick.Add(new EventDelegate(daily, "OnClickClaim"));
		claim.SendMessage("OnClick");
		claim.SendMessage("OnClick");
		Host.Run(0.5f);
		Assert.False(daily.isShown);
		Assert.Equal(6000, Reloaded().cash);
		Assert.Equal(1, SaveData.instance.GetInt("DAYS_LOGGED_IN"));

		// The same day again: no popup.
		EnterMainMenu();
		Assert.False(daily.isShown);

		// Writing today's date with one day logged stands for the next day without moving the
		// clock.
		EnterWithDailyReward(1, DateTime.Now.Date);
		Assert.Equal("COLLECTED", Label(rewards[0]));
		Assert.Equal("CLAIM", Label(rewards[1]));
	}

	[Fact]
	public void ASkippedDayRestartsAtDayOne() {
		// Three days logged but a next-login date of yesterday: the claim pays the 6000 that day
		// one pays in the first test, and the count goes back to 1.
		EnterWithDailyReward(3, DateTime.Now.Date.AddDays(-1));
		Assert.Equal("CLAIM", Label(rewards[0]));
		Claim();
		Assert.Equal(6000, PlayerDataController.instance.cash);
		Assert.Equal(1, SaveData.instance.GetInt("DAYS_LOGGED_IN"));
	}

	[Fact]
	public void TheFifthDayRecruitsASavedMemberAndTheCycleStartsOver() {
		// Four days logged makes today's claim the fifth. It adds a second team member at
		// GetMember(1) and resets DAYS_LOGGED_IN to 0.
		EnterWithDailyReward(4, DateTime.Now.Date);
		Claim();
		Assert.Equal(2, Reloaded().GetTeamMembersCount);
		Assert.NotNull(PlayerDataController.instance.GetMember(1));
		Assert.Equal(0, SaveData.instance.GetInt("DAYS_LOGGED_IN"));
	}

	[Fact]
	public void TheStatBonusRaisesTheMultiplierAndDropsAfter24Hours() {
		EnterWithDailyReward(1, DateTime.Now.Date);
		Claim();
		Assert.Equal(1.1f, Reloaded().statBonusMultipler, 3);
		Assert.True(daily.bonusStatIndicator.activeSelf);

		// Moving the start 23 hours back keeps the bonus. The later 25 hours ends it, and the
		// multiplier returns to 1.
		SaveDate("STAT_BONUS_START", DateTime.Now.AddHours(-23));
		EnterMainMenu();
		Assert.True(daily.bonusStatIndicator.activeSelf);
		Assert.Equal(1.1f, PlayerDataController.instance.statBonusMultipler, 3);

		// A manager in another scene reads the same stored start.
		DailyRewardManager elsewhere = null;
		// The StageSelect scene builds its own DailyRewardManager under a fresh UI Root. Its
		// indicator turning on shows the bonus comes from saved state.
		Host.RegisterScene("StageSelect", () => elsewhere = Fill(Child<DailyRewardManager>(new GameObject("UI Root"), "DailyRewardManager")));
		Application.LoadLevel("StageSelect");
		Host.Tick();
		Assert.True(elsewhere.bonusStatIndicator.activeSelf);
		Assert.Equal(1.1f, PlayerDataController.instance.statBonusMultipler, 3);

		SaveDate("STAT_BONUS_START", DateTime.Now.AddHours(-25));
		EnterMainMenu();
		Assert.False(daily.bonusStatIndicator.activeSelf);
		Assert.Equal(1f, Reloaded().statBonusMultipler);
	}

	[Fact]
	public void TheEditorsTestKeysGiveNothingInTheGame() {
		PlayerDataController.instance.isStage0 = false;
		// Next login is tomorrow, so no reward is due. The key sequence must not change this
		// stored date, the team size or the level.
		SaveDate("NEXT_LOGIN_DATE", DateTime.Now.Date.AddDays(1));
		string nextLogin = SaveData.instance.GetString("NEXT_LOGIN_DATE");
		EnterMainMenu();
		foreach (var key in new[] { KeyCode.D, KeyCode.R, KeyCode.A, KeyCode.L, KeyCode.I })
			Host.PressKey(key);
		Host.Run(1.5f);
		Assert.False(daily.isShown);
		Assert.Equal(nextLogin, SaveData.instance.GetString("NEXT_LOGIN_DATE"));
		Assert.Equal(1, PlayerDataController.instance.GetTeamMembersCount);
		Assert.Equal(1, PlayerDataController.instance.userLevel);
	}

	[Fact]
	public void ThePromotionOpensTheGoldTabWithTheSaleBonus() {
		EnterMainMenu();
		// Key B brings up the promotion popup and stores LASTPROMOTIONDATE.
		Host.PressKey(KeyCode.B);
		Host.Tick();
		Assert.True(popups.isShown);
		Assert.NotEqual("", SaveData.instance.GetString("LASTPROMOTIONDATE"));
		Answer(true);
		Host.Run(0.5f);
		Assert.True(mm.storePopUp.activeSelf);
		Assert.True(mm.goldPanel.activeSelf);
		Assert.True(goldItem.isOnSale);
		Assert.Equal("120 + 60", goldItem.valueLabel.text);

		// The store reports 120 gold. The expected 180 added matches the label's 120 + 60, so the
		// sale bonus comes on top.
		UnityStoreKit.Instance.PayNextPurchase(new Product { productId = "gold2", productAmount = 120 });
		goldItem.SendMessage("OnClick");
		Answer(true);
		Assert.Equal(20 + 180, Reloaded().gold);
	}

	[Fact]
	public void DecliningThePromotionLeavesTheStoreShutAndNoSale() {
		EnterMainMenu();
		Host.PressKey(KeyCode.B);
		Host.Tick();
		Answer(false);
		Host.Run(0.5f);
		Assert.False(mm.storePopUp.activeSelf);
		// After a no, CheckPromoIfAvailable reports false.
		Assert.False(PromotionManager.instance.CheckPromoIfAvailable());
	}
}
