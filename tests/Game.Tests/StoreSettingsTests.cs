/*
 * Runs the main menu's store, settings and save-deletion flows on the shared main-menu fixture. A
 * test enters the menu, presses a menu button and gives the popup 0.3 s to open. It then taps
 * items and answers the confirmation with Answer. Saved values are read through Reloaded().
 * Purchases go to the UnityStoreKit instance and pay only when a product was queued with
 * PayNextPurchase.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The store, the settings and deleting the save, from the main menu.
public class StoreSettingsTests : MainMenuSceneTest {

	/// <summary>
	/// Opens the store from the gold button and waits 0.3 s for its popup.
	/// </summary>
	void OpenStore() {
		EnterMainMenu();
		Press(MainMenuButtonScript.Buttons.GOLD);
		Host.Run(0.3f);
		Assert.True(mm.storePopUp.activeSelf);
	}

	[Fact]
	public void AGoldPurchaseLeftUnpaidAddsNothingAndAPaidOneAddsTheItemsGoldOnce() {
		OpenStore();
		// A pack that carries a BUY_GOLD button too shows one confirmation a tap.
		goldItem.gameObject.AddComponent<MainMenuButtonScript>().buttonID = MainMenuButtonScript.Buttons.BUY_GOLD;
		goldItem.SendMessage("OnClick");
		Assert.Single(popups.PopupPanel.GetComponents<iTween>());
		Answer(true);
		// Yes sends a request for "gold2", but with nothing paid the gold stays at 20.
		Assert.Equal(new[] { "gold2" }, UnityStoreKit.Instance.requestedPurchases);
		Assert.Equal(20, Reloaded().gold);

		// Paying the next purchase with 120 makes the second confirmed tap give 20 + 120 = 140,
		// both saved and shown in the header.
		UnityStoreKit.Instance.PayNextPurchase(new Product { productId = "gold2", productAmount = 120 });
		goldItem.SendMessage("OnClick");
		Answer(true);
		Assert.Equal(140, Reloaded().gold);
		Assert.Equal("140", mm.header.gold.text);

		// Saying No buys nothing.
		UnityStoreKit.Instance.PayNextPurchase(new Product { productId = "gold2", productAmount = 120 });
		goldItem.SendMessage("OnClick");
		Answer(false);
		// The declined tap sent no request, so the count stays at two and the gold at 140.
		Assert.Equal(2, UnityStoreKit.Instance.requestedPurchases.Count);
		Assert.Equal(140, Reloaded().gold);
	}

	[Fact]
	public void ExchangingGoldForCashMovesBothAndTooLittleGoldMovesNothing() {
		StoreItemCash cash = null;
		// extra is set before EnterMainMenu, so the cash pack is added to the store popup while
		// the menu is built.
		extra = root => {
			cash = Child<StoreItemCash>(mm.storePopUp, "Cash1");
			cash.goldCost = 10;
			cash.cashAmount = 100000;
			// A pack that carries a BUY_BUCKS button too trades once a tap.
			cash.gameObject.AddComponent<MainMenuButtonScript>().buttonID = MainMenuButtonScript.Buttons.BUY_BUCKS;
		};
		EnterMainMenu();
		Press(MainMenuButtonScript.Buttons.CASH);
		Host.Run(0.3f);
		Assert.True(mm.bucksPanel.activeSelf);
		cash.SendMessage("OnClick");
		// Each tap trades 10 gold for 100000 cash, so these numbers start from 5000 cash and 20
		// gold. Two taps reach 205000 and 0. The third tap, with no gold, changes neither and
		// shows "insufficient gold".
		Assert.Equal((105000, 10), (Reloaded().cash, PlayerDataController.instance.gold));
		cash.SendMessage("OnClick");
		cash.SendMessage("OnClick");
		Assert.Equal((205000, 0), (Reloaded().cash, PlayerDataController.instance.gold));
		Assert.Equal("insufficient gold", popups.HeaderText.text);
	}

	[Fact]
	public void FreeCashPaysAfterAFinishedAdAndIsOffWithNoAd() {
		// The ad is readied before the store opens, which is what leaves the free-cash item
		// enabled.
		AdManager.Instance.ReadyAdForTest();
		OpenStore();
		Assert.True(freeCash.button.isEnabled);
		Assert.Equal("Watch Ads", freeCash.costLabel.text);
		freeCash.SendMessage("OnClick");
		Assert.Equal(5500, Reloaded().cash);
		// A second tap pays nothing more, and the item turns disabled with "Unavailable".
		freeCash.SendMessage("OnClick");
		Assert.Equal(5500, Reloaded().cash);
		Assert.False(freeCash.button.isEnabled);
		Assert.Equal("Unavailable", freeCash.costLabel.text);
	}

	[Fact]
	public void SettingsSurviveClosingAndReopening() {
		EnterMainMenu();
		Press(MainMenuButtonScript.Buttons.SETTINGS);
		Host.Run(0.3f);
		Assert.True(settings.bgmOn.activeSelf);
		// Each On handler switches its setting off, and the music mute takes effect at once.
		settings.OnClickBgmOn();
		settings.OnClickSfxOn();
		settings.OnClickVibrationOn();
		settings.sensitivitySlider.value = 0.75f;
		settings.OnSensitivitySliderValueChange();
		Assert.True(AudioManager.instance.bgmAudioSource.mute);
		Press(MainMenuButtonScript.Buttons.CLOSE_SETTINGS);
		Host.Run(0.3f);
		Assert.False(mm.settingsPopUp.activeSelf);

		// The save holds all three switches off and the slider's 0.75 as sensitivity 4. Reopening
		// shows the Off objects and the same slider value.
		var saved = Reloaded();
		Assert.Equal((false, false, false, 4), (saved.bgmState, saved.sfxState, saved.vibrationState, saved.sensitivity));
		Press(MainMenuButtonScript.Buttons.SETTINGS);
		Host.Run(0.3f);
		Assert.Equal((true, true, true), (settings.bgmOff.activeSelf, settings.sfxOff.activeSelf, settings.vibrationOff.activeSelf));
		Assert.False(settings.vibrationOn.activeSelf);
		Assert.Equal(0.75f, settings.sensitivitySlider.value);
	}

	[Fact]
	public void DeletingTheSaveSendsTheNextTitleTapToCharacterSelect() {
		OpeningScreenScript title = null;
		// The title scene is registered so the deletion can end on it. Its blink starts disabled,
		// and the tap is sent only after the blink switches on.
		Host.RegisterScene("OpeningScreen", () => {
			var root = new GameObject("OpeningScreen");
			title = root.AddComponent<OpeningScreenScript>();
			title.tapLabel = Child<UI2DSprite>(root, "TapLabel");
			Child<BlinkLabel>(title.tapLabel.gameObject, "Blink").sprite = title.tapLabel;
			title.tapLabel.GetComponentInChildren<BlinkLabel>().enabled = false;
			for (int i = 0; i < 3; ++i) {
				title.whiteNoiseImages.Add(Child(root, "WhiteNoise" + i, false));
				title.sceneImages.Add(Child(root, "Scene" + i, false));
			}
		});
		Host.RegisterScene("CharacterSelect");
		EnterMainMenu();
		Press(MainMenuButtonScript.Buttons.DELETE_DATA);
		Answer(true);
		RunUntil(() => Application.loadedLevelName == "OpeningScreen");
		// Deletion leaves no gang (-1) and no team members, which sends the title's next tap to
		// CharacterSelect.
		Assert.Equal(-1, PlayerDataController.instance.gangIndex);
		Assert.Equal(0, PlayerDataController.instance.GetTeamMembersCount);
		RunUntil(() => title.tapLabel.GetComponentInChildren<BlinkLabel>().enabled);
		Host.Click();
		RunUntil(() => Application.loadedLevelName != "OpeningScreen");
		Assert.Equal("CharacterSelect", Application.loadedLevelName);
	}

	[Fact]
	public void ClosingTheDeleteWarningWithNoKeepsTheSave() {
		EnterMainMenu();
		Press(MainMenuButtonScript.Buttons.DELETE_DATA);
		// Answering No keeps the main menu after a second and leaves gang 0 saved.
		Answer(false);
		Host.Run(1f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(0, Reloaded().gangIndex);
	}
}
