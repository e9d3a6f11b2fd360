using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The first fight on a new save, the recruitment stage: the tutorial pages, counters and the finish
// that starts the waves, then the end screens that end the tutorial.
public class TutorialTests : EndingScene {
	public TutorialTests() {
		pdc.isTutorial = pdc.isStage0 = true;
	}

	// Only the recruitment stage holds the tutorial's popup.
	protected override void BuildStage() {
		base.BuildStage();
		if (Application.loadedLevelName != "Stage0-Recruitment") return;
		new GameObject("Tutorial").AddComponent<TutorialManager>();
		var popup = Fill(new GameObject("TutorialPopup").AddComponent<TutorialPopup>());
		foreach (var page in new[] { popup.hpSpecialTutorial, popup.controlsTutorial, popup.comboTutorial }) page.SetActive(false);
	}

	static void ClickAfterASecond(Action click) {
		Host.Run(1.1f);
		click();
		Host.Tick();
	}

	[Fact]
	public void TutorialFightTeachesTheControlsThenStartsTheWavesAndEndsInTheMainMenu() {
		Fight(0);
		TapThrough(() => dialog.didFinishIntroDialog);
		var popup = TutorialPopup.instance;
		RunUntil(() => popup.hpSpecialTutorial.activeSelf);
		Assert.True(popup.hpMeter.activeSelf);
		ClickAfterASecond(popup.OnClickHPSpecialTutorial);
		Assert.True(popup.specialMeter.activeSelf);
		ClickAfterASecond(popup.OnClickHPSpecialTutorial);
		Assert.True(popup.controlsTutorial.activeSelf);
		ClickAfterASecond(popup.OnClickControlsTutorial);

		var player = battle.activePlayer;
		Host.SetAxis("Vertical", 1f);
		Host.Run(3.5f);
		Host.SetAxis("Vertical", 0f);
		Assert.Equal("100%", popup.movementCountLabel.text);
		JoyStickController.instance.SetGuard(true);
		Host.Run(2.5f);
		JoyStickController.instance.SetGuard(false);
		Assert.Equal("100%", popup.blockCountLabel.text);
		RunUntil(() => {
			JoyStickController.instance.AttackPress();
			return !TutorialManager.instance.isControlTutorialOngoing;
		}, 30f);
		Host.Run(1f);
		Assert.Equal("100%", popup.attackCountLabel.text);

		RunUntil(() => popup.comboTutorial.activeSelf, 5f);
		Assert.False(popup.controlsTutorial.activeSelf);
		ClickAfterASecond(popup.OnClickComboTutorial);
		ClickAfterASecond(popup.OnClickComboTutorial);
		Assert.DoesNotContain(battle.GetEnemies(), e => e.gameObject.activeSelf);
		RunUntil(() => {
			JoyStickController.instance.AttackPress();
			return !TutorialManager.instance.isComboTutorialOngoing;
		}, 30f);
		Host.Run(1f);
		Assert.Equal("100%", popup.comboAttackCountLabel.text);

		RunUntil(() => GenericPopupManager.instance.isShown, 5f);
		Host.Run(0.5f);
		GenericPopupManager.instance.OnClickOK();
		RunUntil(() => battle.GetEnemies().Any(e => e.gameObject.activeSelf), 10f);

		// The fight won, its end screens lead through the recruit, the user's and the troop's
		// level-ups and the new move to the main menu, the tutorial over.
		Win();
		RunUntil(() => recruit.proceedButton.activeSelf);
		Tap(recruit.proceedButton);
		RunUntil(() => end.continueButton.activeSelf, 30f);
		Tap(end.continueButton);
		RunUntil(() => levelUp.GetComponent<BoxCollider>().enabled);
		levelUp.OnClick();
		RunUntil(() => levelUp.GetComponent<BoxCollider>().enabled);
		levelUp.OnClick();
		RunUntil(() => troops.continueButton.activeSelf);
		troops.OnClickContinue();
		RunUntil(() => battle.activePlayer.onUnlockedAnimation);
		battle.unlockedMovesController.OnClickOk();
		RunUntil(() => dialog.dialog.text == "");
		TapThrough(() => dialog.didFinishEndingDialog);
		RunUntil(() => Application.loadedLevelName == "MainMenu");
		PlayerDataController.instance = null;
		Assert.False(pdc.isTutorial);

		// The next fight is a plain one.
		Fight(1);
		PastIntro();
		Assert.False(TutorialManager.instance.isControlTutorialOngoing);
	}
}
