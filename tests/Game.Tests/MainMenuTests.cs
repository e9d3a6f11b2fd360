using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The MainMenu scene as the game's code needs it: cameras, the HQ's managers and popups as blank
// widgets, the gang's scene prefab with its Points, the team models and the HQ unlockables.
public abstract class MainMenuSceneTest : GameTest {
	/// <summary>
	/// Point i sits at x = 2i - 7, so the eight points run from -7 to 7.
	/// </summary>
	protected const int POINTS = 8;
	protected MainMenuManager mm;
	protected GenericPopupManager popups;
	protected DailyRewardManager daily;
	protected StorePopupController store;
	protected StoreItemGold goldItem;
	protected StoreItemFreeCash freeCash;
	protected SettingsController settings;
	/// <summary>
	/// Called with the UI root after Fill and before activation, so a test can add objects that the
	/// managers find when they wake.
	/// </summary>
	protected Action<GameObject> extra;

	protected MainMenuSceneTest() {
		// Clears state kept in statics by earlier tests and starts on gang 0 outside the tutorial.
		UnityStoreKit.ResetForTest();
		AdManager.ResetForTest();
		PromotionManager.currentPromotion = null;
		PlayerDataController.instance.gangIndex = 0;
		PlayerDataController.instance.isTutorial = false;

		var scene = Host.Prefab("MainMenuScene_Alex");
		var points = Host.Prefab("Points");
		points.transform.parent = scene.transform;
		for (int i = 0; i < POINTS; i++) {
			var p = Host.Prefab((i + 1).ToString());
			p.transform.parent = points.transform;
			p.transform.localPosition = new Vector3(i * 2f - 7f, 0f, 0f);
		}
		Host.RegisterResource("Prefabs/MainMenuScenes/MainMenuScene_Alex", scene);
		// Every leader key gets its own model and three minion models, all tagged "Player", at the
		// path the menu loads from.
		foreach (string leader in CharacterListingData.instance.characterMap.Keys)
			foreach (string model in new[] { leader, leader + "Minion1", leader + "Minion2", leader + "Minion3" })
				Host.RegisterResource("Prefabs/MainMenuCharacters/MainMenu_" + model, Touchable("MainMenu_" + model, "Player").gameObject);
		foreach (string unlockable in new[] { "Jukebox", "PoolTable" }) {
			var prefab = Touchable(unlockable, "MainMenuUnlockable");
			prefab.gameObject.AddComponent<MainMenuUnlockable>();
			Host.RegisterResource("Prefabs/MainMenuElements/Unlockables/" + unlockable, prefab.gameObject);
		}
		Host.RegisterScene("MainMenu", BuildMainMenu);
		Host.RegisterScene("StageSelect");
		Host.RegisterScene("OpeningScreen");
	}

	/// <summary>
	/// A tagged prefab with an Animation and a BoxCollider, so that taps can hit it and poses can
	/// play on it.
	/// </summary>
	static Component Touchable(string name, string tag) {
		var go = Host.Prefab(name);
		go.tag = tag;
		go.layer = 16;
		go.AddComponent<Animation>();
		return go.AddComponent<BoxCollider>();
	}

	void BuildMainMenu() {
		var cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// Placed at z = -10 with the default facing, which gives Tap's Camera.main projection a
		// view of the points.
		cam.transform.position = new Vector3(0f, 0f, -10f);
		new GameObject("UICamera").AddComponent<Camera>();

		var root = new GameObject("UI Root");
		// Kept inactive so that no manager wakes before its fields are set at the end of this
		// method.
		root.SetActive(false);
		root.AddComponent<GrayscaleEffect>();
		mm = Child<MainMenuManager>(root, "MainMenuManager");
		// Eighteen clips, each named after the animation type of its index, so a member's playing
		// clip name can be compared with the listing's pose.
		mm.actionClips = Enumerable.Range(0, 18).Select(i => new AnimationClip { name = ((MainMenuManager.CharacterAnimationType)i).ToString() }).ToArray();
		mm.greyScenes.Add(Child(root, "GreyScene"));
		mm.goldItems = new List<GameObject>();
		mm.bucksItems = new List<GameObject>();
		mm.header = Fill(Child<HeaderScript>(root, "Header"));
		popups = Fill(Child<GenericPopupManager>(root, "GenericPopupManager"));
		Child<PromotionManager>(root, "PromotionManager");

		daily = Fill(Child<DailyRewardManager>(root, "DailyRewardManager"));
		Get<GameObject>(daily, "container").SetActive(false);
		// Five daily rewards set through reflection: 1000 cash, a 0.1 stat bonus, 3000 cash, gold
		// and a troop.
		var rewards = Get<List<DailyReward>>(daily, "rewards");
		rewards.Add(Set(Fill(Child<DailyCashReward>(root, "Day1")), "cashReward", 1000));
		rewards.Add(Set(Fill(Child<DailyStatReward>(root, "Day2")), "statBonus", 0.1f));
		rewards.Add(Set(Fill(Child<DailyCashReward>(root, "Day3")), "cashReward", 3000));
		rewards.Add(Fill(Child<DailyGoldReward>(root, "Day4")));
		rewards.Add(Fill(Child<DailyTroopReward>(root, "Day5")));

		var settingsGo = Child(root, "SettingsPopUp", false);
		settingsGo.AddComponent<UI2DSprite>();
		settings = Fill(settingsGo.AddComponent<SettingsController>());
		mm.settingsPopUp = settingsGo;

		var storeGo = Child(root, "StorePopUp", false);
		storeGo.AddComponent<UI2DSprite>();
		store = Fill(storeGo.AddComponent<StorePopupController>());
		goldItem = Item(Child<StoreItemGold>(storeGo, "Gold2"));
		goldItem.value = 120;
		goldItem.iapID = "gold2";
		goldItem.localMarketPrice = "$4.99";
		store.storeItemsGold.Add(goldItem);
		freeCash = Item(Child<StoreItemFreeCash>(storeGo, "FreeCash"));
		freeCash.button = Child<UIButton>(freeCash.gameObject, "Button");
		freeCash.cashAmount = 500;
		store.freeCashButton = freeCash;
		mm.storePopUp = storeGo;

		// Assigned by field name, so each string must match a public field of MainMenuManager.
		foreach (string popup in new[] { "upgradesPanel", "editTeamPopUp", "newTroopsPopup", "extortMap", "grandCollider" }) {
			var go = Child(root, popup, false);
			go.AddComponent<UI2DSprite>();
			typeof(MainMenuManager).GetField(popup).SetValue(mm, go);
		}
		// Runs after the hand-set fields, so only fields that are still empty get blank children.
		Fill(mm);
		extra?.Invoke(root);
		root.SetActive(true);
	}

	static T Item<T>(T item) where T : StoreItem {
		item.gameObject.AddComponent<BoxCollider>();
		item.gameObject.AddComponent<UI2DSprite>();
		return Fill(item);
	}

	// Every empty widget field, public or serialized, gets a blank child of its type.
	protected static T Fill<T>(T c) where T : Component {
		// Walks from the component's own type up to MonoBehaviour, visiting each level's declared
		// fields once; c must derive from MonoBehaviour.
		for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				// Skips private fields without SerializeField and any field already set. Only
				// fields of the types listed below are filled; others stay null.
				if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(c) != null) continue;
				if (f.FieldType == typeof(GameObject)) f.SetValue(c, Child(c.gameObject, f.Name));
				else if (f.FieldType == typeof(Transform)) f.SetValue(c, Child(c.gameObject, f.Name).transform);
				else if (f.FieldType == typeof(Collider)) f.SetValue(c, Child<BoxCollider>(c.gameObject, f.Name));
				else if (new[] { typeof(UILabel), typeof(UI2DSprite), typeof(UIButton), typeof(UIPanel), typeof(UISlider) }.Contains(f.FieldType))
					f.SetValue(c, Child(c.gameObject, f.Name).AddComponent(f.FieldType));
			}
		return c;
	}


	// Loads the HQ and runs its opening sequence until the scene takes taps.
	protected void EnterMainMenu() {
		Application.LoadLevel("MainMenu");
		Host.Tick();
		// Waits, for up to ten seconds of game time, until the menu accepts focus.
		RunUntil(() => mm.canSetFocus);
	}

	protected static void Press(MainMenuButtonScript.Buttons id) {
		var go = new GameObject("Button" + id);
		// A fresh button with the given ID is given one frame before it receives the click.
		go.AddComponent<MainMenuButtonScript>().buttonID = id;
		Host.Tick();
		go.SendMessage("OnClick");
	}

	protected void Tap(GameObject target) {
		// Clicks the target's screen point through the camera tagged MainCamera, then allows 0.3
		// seconds for the reaction.
		Host.Click(Camera.main.WorldToScreenPoint(target.transform.position));
		Host.Run(0.3f);
	}

	// The Yes (or No) of the popup on show, then frames past its close.
	protected void Answer(bool yes) {
		Assert.True(popups.isShown);
		// Waits out the opening before answering, then lets the close finish.
		Host.Run(0.2f);
		if (yes) popups.OnClickYes(); else popups.OnClickNo();
		Host.Run(0.3f);
	}

	protected static PlayerDataController Reloaded() {
		// Dropping the instance means the next read builds a fresh controller, which the tests
		// treat as the saved values.
		PlayerDataController.instance = null;
		return PlayerDataController.instance;
	}
}

public class MainMenuTests : MainMenuSceneTest {
	public MainMenuTests() {
		var pdc = PlayerDataController.instance;
		// Adds characters 1 and 2 to the member the fresh save already holds, making the three
		// that the first test counts.
		pdc.AddMember(CharacterListingData.instance.CreateCharacter(1, null, null));
		pdc.AddMember(CharacterListingData.instance.CreateCharacter(2, null, null));
	}

	GameObject Unlockable(string name) {
		// Single throws unless exactly one unlockable has that name.
		return UnityEngine.Object.FindObjectsOfType<MainMenuUnlockable>().Single(u => u.name == name).gameObject;
	}

	[Fact]
	public void EnteringTheHQPlacesEveryMemberOnItsOwnPointAndEveryUnlockableOnItsPoint() {
		EnterMainMenu();
		Assert.Equal(3, mm.mainMenuCharacters.Count);
		// For each member, finds the index of the point it stands on; -1 would mean it stands on
		// none.
		var taken = mm.mainMenuCharacters.Select(c => Array.FindIndex(mm.playerPositions, p => p.position == c.gameObject.transform.position)).ToList();
		Assert.DoesNotContain(-1, taken);
		Assert.Equal(3, taken.Distinct().Count());
		// Points 0 and 1 hold the Jukebox and the PoolTable, so no member may stand on them.
		Assert.DoesNotContain(0, taken);
		Assert.DoesNotContain(1, taken);
		Assert.Equal(mm.playerPositions[0].position, Unlockable("Jukebox").transform.position);
		Assert.Equal(mm.playerPositions[1].position, Unlockable("PoolTable").transform.position);
		// Each member plays the pose the listing gives its point.
		foreach (var c in mm.mainMenuCharacters) {
			int point = taken[mm.mainMenuCharacters.IndexOf(c)];
			Assert.Equal(MainMenuCharacterAnimationListingData.instance.GetCharacterAnimationType("Alex", point).ToString(), c.animation.clip.name);
			Assert.True(c.animation.isPlaying);
		}
		Assert.Equal("Korova Droogs", mm.header.teamName.text);
		Assert.Equal("5,000", mm.header.cash.text);
	}

	[Fact]
	public void TappingAMemberShowsItsStats() {
		EnterMainMenu();
		var tyler = mm.mainMenuCharacters.Single(c => c.cdata.modelName == "Tyler");
		// Tapping Tyler selects its data and shows its name, rounded health and bravery upgrade.
		Tap(tyler.gameObject);
		Assert.Same(tyler.cdata, mm.mainMenuSelectedMember);
		Assert.Equal("Tyler Durden", mm.nameLabel.text);
		Assert.Equal(Mathf.RoundToInt(tyler.cdata.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Health)).ToString(), mm.healthNumber.text);
		Assert.Equal("+" + Mathf.RoundToInt(tyler.cdata.GetComputedUpgradeStat(CharacterData.StatType.Bravery)), mm.braveryUpgrade.text);
	}

	[Fact]
	public void BuyingAnUnlockableWithEnoughCashUnlocksSavesAndPays() {
		EnterMainMenu();
		// With 5000 cash the Jukebox sale succeeds and leaves 0. Only the Jukebox is saved as
		// unlocked, and the menu takes focus again.
		Tap(Unlockable("Jukebox"));
		Assert.True(popups.isShown);
		Answer(true);
		Assert.True(Unlockable("Jukebox").GetComponent<MainMenuUnlockable>().isUnlocked);
		Assert.Equal("0", mm.header.cash.text);
		var saved = Reloaded();
		Assert.Equal(0, saved.cash);
		Assert.True(saved.mainmenuUnlockableCharacterMap["Jukebox"]);
		Assert.False(saved.mainmenuUnlockableCharacterMap["PoolTable"]);
		Assert.True(mm.canSetFocus);
	}

	[Fact]
	public void BuyingAnUnlockableWithTooLittleCashOpensTheStore() {
		EnterMainMenu();
		// The PoolTable costs more than the cash on hand, so Yes opens the store on its bucks
		// panel and cash stays at 5000.
		Tap(Unlockable("PoolTable"));
		Answer(true);
		Assert.False(Unlockable("PoolTable").GetComponent<MainMenuUnlockable>().isUnlocked);
		Assert.Equal(5000, Reloaded().cash);
		Assert.True(mm.storePopUp.activeSelf);
		Assert.True(mm.bucksPanel.activeSelf);
	}

	[Fact]
	public void TheFightButtonGoesToTheStageMap() {
		EnterMainMenu();
		// Fight disables its button and leaves for StageSelect.
		Press(MainMenuButtonScript.Buttons.FIGHT);
		Assert.False(mm.fightButton.isEnabled);
		RunUntil(() => Application.loadedLevelName != "MainMenu");
		Assert.Equal("StageSelect", Application.loadedLevelName);
	}

	[Fact]
	public void TheUpgradeScreenPopsItsCategoriesInAndOut() {
		GameObject[] categories = null;
		// Adds an upgrades screen with two hidden categories under the panel, and six sliders set
		// on the manager by field name.
		extra = root => {
			var upgrades = Child<UpgradesScreenManager>(mm.upgradesPanel, "UpgradesScreen");
			upgrades.upgradeCategories = categories = new[] { Child(root, "Attack", false), Child(root, "Defence", false) };
			foreach (var slider in new[] { "attackSlider", "defenseSlider", "healthSlider", "staminaSlider", "loyaltySlider", "braverySlider" }) {
				var s = Child<UISliderController>(root, slider);
				s.slider = Child<UISlider>(s.gameObject, "Slider");
				typeof(MainMenuManager).GetField(slider).SetValue(mm, s);
			}
		};
		EnterMainMenu();
		mm.ShowUpgradeScreenCoroutine();
		Host.Run(1f);
		Assert.True(mm.upgradesPanel.activeSelf);
		Assert.False(mm.scenePrefab.activeSelf);
		// Opening shows the panel with both categories at full scale and hides the scene.
		// Returning reverses this and hides the categories.
		Assert.All(categories, c => Assert.True(c.activeSelf && c.transform.localScale == Vector3.one));
		mm.ShowMainMenuCoroutine();
		Host.Run(1f);
		Assert.False(mm.upgradesPanel.activeSelf);
		Assert.True(mm.scenePrefab.activeSelf);
		Assert.All(categories, c => Assert.False(c.activeSelf));
	}

	[Fact]
	public void EscapeAsksBeforeQuitting() {
		EnterMainMenu();
		// Escape only asks; quitting is requested once Yes is pressed.
		Host.PressKey(KeyCode.Escape);
		Host.Tick();
		Assert.True(popups.isShown);
		Assert.False(Host.quitRequested);
		popups.OnClickYes();
		Assert.True(Host.quitRequested);
	}

	[Fact]
	public void AMemberWithoutAModelIsSkippedAndTheOthersStillPlay() {
		// Alex's model path holds a texture rather than a GameObject, so Alex gets no figure while
		// Tyler and Joey still play.
		Host.RegisterResource("Prefabs/MainMenuCharacters/MainMenu_Alex", new Texture2D(1, 1));
		EnterMainMenu();
		Assert.Equal(new[] { "Tyler", "Joey" }, mm.mainMenuCharacters.Select(c => c.cdata.modelName));
		Assert.All(mm.mainMenuCharacters, c => Assert.True(c.animation.isPlaying));
	}
}

// The shared popups: each callback fires once, the close one only after the close tween.
public class GenericPopupRulesTests : MainMenuSceneTest {
	[Fact]
	public void OpenAndCloseCallbacksFireOnceAndAClosedPopupLeavesNoStaleCallback() {
		EnterMainMenu();
		int yes = 0, no = 0, closed = 0;
		// Yes hides the popup itself, and a second Yes is ignored. The close callback waits for
		// the 0.2-second close, leaving yes 1, no 0 and closed 1.
		popups.ShowGenericYesNoPopup("H", "body", () => { yes++; popups.HidePopup(); }, () => no++, () => closed++);
		Assert.True(popups.isShown);
		Host.Run(0.2f);
		Assert.Equal(Vector3.one, popups.PopupPanel.localScale);
		popups.OnClickYes();
		popups.OnClickYes();
		Assert.Equal(0, closed);
		Host.Run(0.2f);
		Assert.False(popups.isShown);
		Assert.False(popups.PopupPanel.gameObject.activeSelf);
		Assert.Equal((1, 0, 1), (yes, no, closed));

		// The next popup sets no close callback: OK closes it without firing the old one.
		popups.ShowGenericOKPopup("H", "body", Color.red);
		Host.Run(0.2f);
		popups.OnClickOK();
		Host.Run(0.2f);
		Assert.False(popups.isShown);
		Assert.Equal((1, 0, 1), (yes, no, closed));

		// The plain message sits at the same height each time it shows.
		popups.ShowPopup("first");
		// The message keeps the same height when a second message is shown.
		float y = popups.Text.transform.localPosition.y;
		popups.ShowPopup("second");
		Assert.Equal(y, popups.Text.transform.localPosition.y);
	}
}
