using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The first fight on a new save: the tutorial pages, counters and the finish that starts the waves.
public class TutorialTests : BattleScene {
	public TutorialTests() {
		PlayerDataController.instance.isTutorial = true;
		Host.RegisterScene("MainMenu");
	}

	// Gives every public widget, object and collider field of a component a child of its own.
	static T Widgets<T>(T component) where T : Component {
		foreach (var f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (f.GetValue(component) != null && !(f.GetValue(component) is UnityEngine.Object o && o == null)) continue;
			if (f.FieldType == typeof(GameObject)) f.SetValue(component, Child(component.gameObject, f.Name));
			else if (f.FieldType == typeof(Transform)) f.SetValue(component, Child(component.gameObject, f.Name).transform);
			else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
				f.SetValue(component, Child(component.gameObject, f.Name).AddComponent(f.FieldType));
		}
		return component;
	}

	protected override void BuildScene() {
		base.BuildScene();
		new GameObject("Tutorial").AddComponent<TutorialManager>();
		var popup = Widgets(new GameObject("TutorialPopup").AddComponent<TutorialPopup>());
		foreach (var page in new[] { popup.hpSpecialTutorial, popup.controlsTutorial, popup.comboTutorial }) page.SetActive(false);
		Widgets(new GameObject("GenericPopup").AddComponent<GenericPopupManager>());
	}

	static void ClickAfterASecond(Action click) {
		Host.Run(1.1f);
		click();
		Host.Tick();
	}

	[Fact]
	public void TutorialFightTeachesTheControlsThenStartsTheWavesAndEndsInTheMainMenu() {
		var battle = StartFight();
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
		Assert.Empty(battle.GetEnemies().Where(e => e.gameObject.activeSelf));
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

		TutorialManager.instance.EndTutorial();
		RunUntil(() => Application.loadedLevelName == "MainMenu");
		PlayerDataController.instance = null;
		Assert.False(PlayerDataController.instance.isTutorial);
	}
}
