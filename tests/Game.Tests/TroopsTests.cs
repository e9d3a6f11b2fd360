/*
 * Tests the main menu's troop screens (stat upgrades, the edit-team popup and the reserve list) on
 * objects built in code. MainMenuScreenTest sets up a shared popup, a header and a disabled
 * MainMenuManager as the instance. Built creates a component on an inactive object, and Fill gives
 * its unset reference fields children of their own, so callers finish wiring before activating.
 * Press fakes a menu button with a fresh object each call, and Member adds characters to the
 * player. Tests drop the PlayerDataController instance to check what was saved.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The main menu's popup, header and menu manager, and builders of the troop screens' widgets.
public abstract class MainMenuScreenTest : GameTest {
	/// <summary>
	/// Goes through instance on every read, so it follows an instance rebuilt after being set to
	/// null.
	/// </summary>
	protected PlayerDataController pdc { get { return PlayerDataController.instance; } }
	protected GenericPopupManager popup;
	protected MainMenuManager menu;

	protected MainMenuScreenTest() {
		// The shared popup whose texts the tests read.
		popup = Popup<GenericPopupManager>();
		Header();
		// The main menu's scene part is not needed here: its manager only answers these screens.
		menu = new GameObject("MainMenuManager").AddComponent<MainMenuManager>();
		// Disabled, so Unity sends it no Update calls. Setting it as the instance lets menu
		// buttons and screens reach it.
		menu.enabled = false;
		MainMenuManager.instance = menu;
	}

	/// <summary>
	/// Only these exact types are filled; fields typed as a subclass or any other type stay unset.
	/// </summary>
	static readonly System.Type[] widgets = { typeof(UILabel), typeof(UI2DSprite), typeof(UIWidget), typeof(UIButton), typeof(UISlider), typeof(UIPanel), typeof(Camera) };

	// Gives every unset field of a widget, collider or object type a child of its own.
	protected static void Fill(Component c) {
		foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)) {
			// Fields already holding a Unity object are kept, and compiler-generated backing
			// fields are skipped.
			if (f.GetValue(c) as UnityEngine.Object != null || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) continue;
			var t = f.FieldType;
			// Only public fields and fields marked SerializeField are filled, the ones Unity
			// serializes.
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
			// Each filled field gets a child named after the field, and collider fields get a
			// BoxCollider.
			if (t == typeof(GameObject)) f.SetValue(c, Child(c.gameObject, f.Name));
			else if (t == typeof(Transform)) f.SetValue(c, Child(c.gameObject, f.Name).transform);
			else if (t == typeof(Collider) || t == typeof(BoxCollider)) f.SetValue(c, Child(c.gameObject, f.Name).AddComponent<BoxCollider>());
			else if (System.Array.IndexOf(widgets, t) >= 0) f.SetValue(c, Child(c.gameObject, f.Name).AddComponent(t));
		}
	}

	protected static T Built<T>(string name, GameObject parent = null) where T : Component {
		var go = parent == null ? new GameObject(name) : Child(parent, name);
		// Deactivated before AddComponent, so the component's Awake waits until the caller
		// activates the object after Fill and any further wiring.
		go.SetActive(false);
		var c = go.AddComponent<T>();
		Fill(c);
		return c;
	}

	protected static T Popup<T>() where T : GenericPopupManager {
		var p = Built<T>("Popup");
		// The popup is activated at once, unlike other built objects.
		p.gameObject.SetActive(true);
		return p;
	}

	static void Header() {
		Built<HeaderScript>("Header").gameObject.SetActive(true);
	}

	protected static void Press(MainMenuButtonScript.Buttons id) {
		// A new object named after the id is made for each press and left in the scene.
		var b = new GameObject(id.ToString()).AddComponent<MainMenuButtonScript>();
		b.buttonID = id;
		b.SendMessage("OnClick");
	}

	protected CharacterData Member(int model, int level = 1) {
		// Each member gets a new UID and the name "Troop" plus the member count before it, so
		// Troop0, Troop1 and so on.
		var cdata = CharacterListingData.instance.CreateCharacter(model, pdc.GetRandomUID(), "Troop" + pdc.GetTeamMembersCount);
		cdata.level = level;
		pdc.AddMember(cdata);
		return cdata;
	}

}

// Stat upgrades, edit team, reserve troops.
public class TroopsTests : MainMenuScreenTest {
	// The upgrade popup: six rows, each with the children StatsUpgradeElement looks up.
	StatsUpgradeController Upgrades() {
		// Built inactive, and activated by the test after every row exists.
		var c = Built<StatsUpgradeController>("Upgrades");
		var glitch = Child<GlitchPrefabScript>(c.gameObject, "Glitch");
		glitch.sprite1 = Child<UI2DSprite>(glitch.gameObject, "Sprite1");
		glitch.sprite2 = Child<UI2DSprite>(glitch.gameObject, "Sprite2");
		c.glitch = glitch;
		var rows = new List<StatsUpgradeElement>();
		foreach (CharacterData.StatType type in System.Enum.GetValues(typeof(CharacterData.StatType))) {
			var row = Child<StatsUpgradeElement>(c.gameObject, type.ToString());
			row.type = type;
			var slider = Child<UISliderController>(row.gameObject, "StatSlider");
			slider.slider = slider.gameObject.AddComponent<UISlider>();
			Child<UI2DSprite>(row.gameObject, "Indicator").gameObject.AddComponent<FilledSpriteControllerLeftAlign>();
			foreach (var label in new[] { "CurrentStats", "CurrentPartition", "MaxPartition", "StatsAdded" })
				Child<UILabel>(row.gameObject, label);
			Child<UILabel>(Child(row.gameObject, "UpgradeButton"), "Price");
			rows.Add(row);
		}
		c.statsUpgradeElements = rows.ToArray();
		// Set on the menu so the ATTACK_UP, DEFENSE_UP and arrow presses reach this controller.
		menu.statsUpgradeController = c;
		return c;
	}

	static string Label(Component row, string child) { return row.transform.Find(child).GetComponent<UILabel>().text; }

	[Fact]
	public void UpgradeBuysOnePartitionAndArrowsWalkTheTeam() {
		var leader = Member(0);
		var second = Member(1);
		pdc.cash = 10000;
		menu.mainMenuSelectedMember = leader;
		var upgrades = Upgrades();
		upgrades.gameObject.SetActive(true);
		Host.Tick();
		var row = upgrades.GetStatsUpgradeElement(CharacterData.StatType.Attack);
		// The price starts at 500. One purchase takes the cash from 10000 to 9500, fills one
		// partition and raises the next price to 750.
		Assert.Equal("500", Label(row, "UpgradeButton/Price"));
		Assert.False(upgrades.leftArrow.activeSelf);

		Press(MainMenuButtonScript.Buttons.ATTACK_UP);

		Assert.Equal(9500, pdc.cash);
		Assert.Equal("1", Label(row, "CurrentPartition"));
		Assert.Equal("750", Label(row, "UpgradeButton/Price"));
		Assert.Equal(Mathf.Round(leader.GetTotalComputedStatFromUserLevelWithGacha(CharacterData.StatType.Attack)).ToString(), Label(row, "CurrentStats"));
		// With two members, the right arrow moves to the second one, after which the left arrow
		// shows and the right one hides.
		Press(MainMenuButtonScript.Buttons.UPGRADE_ARROW_RIGHT);
		Assert.Equal(second.userName, upgrades.name.text);
		Assert.True(upgrades.leftArrow.activeSelf);
		Assert.False(upgrades.rightArrow.activeSelf);
		// After the instance is dropped, the upgrade of 1 and the 9500 cash are read back from the
		// save.
		PlayerDataController.instance = null;
		Assert.Equal(1f, pdc.GetMember(0).GetStatUpgrade(CharacterData.StatType.Attack));
		Assert.Equal(9500, pdc.cash);
	}

	[Fact]
	public void MaxedStatIsRefusedAndTooLittleCashChangesNothing() {
		var leader = Member(0);
		leader.AddStatUpgrade(CharacterData.StatType.Attack, leader.GetMaxStatUpgradeFromCurrentLevel());
		pdc.cash = 10000;
		menu.mainMenuSelectedMember = leader;
		Upgrades().gameObject.SetActive(true);

		// At the maximum, the press only shows "UPGRADE MAXED OUT" and takes no cash.
		Press(MainMenuButtonScript.Buttons.ATTACK_UP);
		Assert.Equal("UPGRADE MAXED OUT", popup.HeaderText.text);
		Assert.Equal(10000, pdc.cash);

		// With 499 cash against a 500 price, the popup asks after three ticks for the 1 still
		// needed, formatted as currency without decimals in the current culture. Defence stays at
		// 0.
		pdc.cash = 499;
		Press(MainMenuButtonScript.Buttons.DEFENSE_UP);
		Host.Tick(3);
		Assert.Equal("You need " + 1.ToString("C0") + " more to upgrade", popup.LowerText.text);
		Assert.Equal(499, pdc.cash);
		Assert.Equal(0f, leader.GetStatUpgrade(CharacterData.StatType.Defence));
	}

	// The edit team popup: two rows of nine holders, three lineup slots and a trash can.
	TeamManager team;
	EditTeamSlot[] slots = new EditTeamSlot[3];

	void EditTeam() {
		team = Built<TeamManager>("EditTeam");
		team.row1 = Child(team.gameObject, "Row1").transform;
		team.row2 = Child(team.gameObject, "Row2").transform;
		// The UI camera comes from Fill. Making it orthographic lets fixed screen points be turned
		// into world positions for the slots and the trash.
		team.uiCam.orthographic = true;
		for (int i = 1; i <= 9; i++) {
			// Row 1 holders 1 to 9 sit 100 units apart, and ButtonOf finds a member's button in
			// holder member + 1.
			Child(team.row1.gameObject, i.ToString()).transform.localPosition = new Vector3(i * 100, 0, 0);
			Child(team.row2.gameObject, i.ToString());
		}
		for (int i = 0; i < 6; i++) {
			team.selectedCharBaseStats.Add(Child<UILabel>(team.gameObject, "Base" + i));
			team.selectedCharUpgradeStats.Add(Child<UILabel>(team.gameObject, "Upgrade" + i));
		}
		for (int i = 0; i < slots.Length; i++) {
			slots[i] = Built<EditTeamSlot>("Slot" + i, team.gameObject);
			slots[i].gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 5f);
			// Slots sit at screen points (200, 300), (400, 300) and (600, 300), with colliders
			// deep enough to be hit.
			slots[i].transform.position = team.uiCam.ScreenToWorldPoint(new Vector3(200 + 200 * i, 300, 0));
			foreach (var list in new[] { "baseStats", "upgradeStats" }) {
				// The slot's private label and slider lists are filled by reflection, six entries
				// each.
				var labels = (List<UILabel>)typeof(EditTeamSlot).GetField(list, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(slots[i]);
				for (int s = 0; s < 6; s++) labels.Add(Child<UILabel>(slots[i].gameObject, list + s));
			}
			var sliders = (List<UISlider>)typeof(EditTeamSlot).GetField("stats", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(slots[i]);
			for (int s = 0; s < 6; s++) sliders.Add(Child<UISlider>(slots[i].gameObject, "Stat" + s));
			team.slots.Add(slots[i]);
		}
		// The member template, which gives each holder a button with avatars, level labels and
		// three icons with level labels.
		var template = Host.Prefab("TeamMember");
		var button = Child<EditTeamButton>(template, "Button");
		button.gameObject.AddComponent<BoxCollider>();
		button.avatar = Child<UI2DSprite>(button.gameObject, "Avatar");
		button.avatarL = Child<UI2DSprite>(button.gameObject, "AvatarL");
		button.avatarLevelLabel = Child<UILabel>(button.gameObject, "Level");
		button.avatarLLevelLabel = Child<UILabel>(button.gameObject, "LevelL");
		foreach (var icon in new[] { "SmallIcon", "LargeIcon", "SmallIcon_Disabled" })
			Child<UILabel>(Child<UI2DSprite>(template, icon).gameObject, "Level Label");
		team.templateCharacter = template;
		var trash = Child<DeleteTeamMember>(team.gameObject, "Trash");
		trash.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 5f);
		// The trash sits at screen point (500, 100).
		trash.transform.position = team.uiCam.ScreenToWorldPoint(new Vector3(500, 100, 0));
		team.gameObject.SetActive(true);
		// Waits until the manager has selected a member before the test drags anything.
		RunUntil(() => team.lastSelectedMember != null);
	}

	EditTeamButton ButtonOf(int member) {
		return team.row1.Find((member + 1).ToString()).GetComponentInChildren<EditTeamButton>();
	}

	// Presses a member's icon, drags it to a screen point and lets go there.
	void Drag(int member, Vector3 screen) {
		// The press picks the icon up. The mouse then goes down and up at the target, one tick
		// each, which drops the icon there.
		ButtonOf(member).SendMessage("OnPress", true);
		Host.SetMousePosition(screen);
		Host.PressMouse();
		Host.Tick();
		Host.ReleaseMouse();
		Host.Tick();
	}

	[Fact]
	public void DraggingAMemberIntoTheLineupAndSavingChangesTheActiveTeam() {
		for (int i = 0; i < 4; i++) Member(i);
		string fourth = pdc.kTeamMembers[3];
		EditTeam();
		Assert.Equal(pdc.GetMember(2).userName, slots[2].charButton.cdata.userName);

		// Slot 2 starts with member 2, and (600, 300) is its point, so member 3 replaces it.
		// Saving then keeps members 0 and 1 plus the fourth as the active team.
		Drag(3, new Vector3(600, 300, 0));
		Assert.Equal(fourth, slots[2].charButton.cdata.uid);
		Assert.Equal(pdc.GetMember(3).userName, Label(slots[2], "name"));
		Press(MainMenuButtonScript.Buttons.SAVE_EDIT_TEAM);

		Assert.Equal("TROOPS SAVED", popup.UpperText.text);
		PlayerDataController.instance = null;
		Assert.Equal(new[] { pdc.kTeamMembers[0], pdc.kTeamMembers[1], fourth }, pdc.kActiveTeamMembers);
	}

	[Fact]
	public void DroppingAMemberInTheTrashSellsItForAThousandPerLevel() {
		Member(0);
		// Member 1 is level 3. Dropped on the trash at (500, 100) and confirmed, it sells for
		// 3000, and after a reload it is gone from the team and its data.
		Member(1, 3);
		string sold = pdc.kTeamMembers[1];
		pdc.cash = 0;
		EditTeam();
		// A second header, which never became the instance, goes away; the sale still shows its cash.
		var header = Built<HeaderScript>("Header2");
		header.gameObject.SetActive(true);
		Host.Tick();
		Object.Destroy(header.gameObject);

		Drag(1, new Vector3(500, 100, 0));
		Assert.True(popup.isShown);
		popup.OnClickYes();
		Host.Run(0.5f);

		Assert.Equal(3000, pdc.cash);
		PlayerDataController.instance = null;
		Assert.Equal(3000, pdc.cash);
		Assert.DoesNotContain(sold, pdc.kTeamMembers);
		Assert.False(CharacterData.IsSaved(sold));
	}

	[Fact]
	public void SellingWithNothingSelectedOnlyShowsThePopup() {
		Member(0);
		pdc.cash = 0;
		EditTeam();
		// With the selection cleared, DeleteMember only shows the popup, and OK closes it with
		// cash and team unchanged.
		team.lastSelectedMember = null;

		team.DeleteMember();
		Host.Tick();
		popup.OnClickOK();
		Host.Run(0.5f);

		Assert.Equal(0, pdc.cash);
		Assert.Equal(1, pdc.GetTeamMembersCount);
	}

	// The reserve list, its rows built from a prefab with Recruit and Sell buttons.
	NewTroopsManager Reserve() {
		// The reserve reaches the edit team through TeamManager.instance, so one is built first
		// and left inactive.
		TeamManager.instance = Built<TeamManager>("EditTeam");
		var row = Host.Prefab("NewTroop");
		var troop = row.AddComponent<NewTroop>();
		Fill(troop);
		// Each row gets a RECRUIT and a SELL button, named after the id and tied to the row's
		// troop.
		foreach (var id in new[] { NewTroopButton.Buttons.RECRUIT, NewTroopButton.Buttons.SELL }) {
			var b = Child<NewTroopButton>(row, id.ToString());
			b.buttonID = id;
			b.troop = troop;
		}
		var reserve = Built<NewTroopsManager>("NewTroops");
		reserve.newTroopPrefab = row;
		reserve.grid = Child<UIGrid>(reserve.gameObject, "Grid");
		reserve.gameObject.SetActive(true);
		Host.Tick();
		return reserve;
	}

	// A full team of 18 and one more, who waits in the reserve.
	string FullTeamAndOneInReserve() {
		// Models 0 to 10 repeat. The 19th member goes to the reserve, since 18 fill the team.
		for (int i = 0; i < 19; i++) Member(i % 11);
		Assert.Equal(1, pdc.GetReserveMembersCount);
		return pdc.GetReserveMember(0).uid;
	}

	static void Tap(NewTroopsManager reserve, NewTroopButton.Buttons id) {
		// Taps the named button in the grid's first row.
		reserve.grid.transform.GetChild(0).Find(id.ToString()).SendMessage("OnClick");
	}

	[Fact]
	public void RecruitingIsRefusedWhileTheTeamIsFullAndTakesAFreedSlot() {
		string uid = FullTeamAndOneInReserve();
		var reserve = Reserve();

		// With a full team, recruiting leaves the reserve as it was and shows the popup.
		Tap(reserve, NewTroopButton.Buttons.RECRUIT);
		Assert.Equal(1, pdc.GetReserveMembersCount);
		Assert.True(popup.isShown);

		// Removing a member frees a place. The recruit then takes the last team index, 17, and its
		// row leaves the grid.
		pdc.RemoveMember(pdc.GetMember(5));
		Tap(reserve, NewTroopButton.Buttons.RECRUIT);
		Host.Tick(2);
		PlayerDataController.instance = null;
		Assert.Equal(0, pdc.GetReserveMembersCount);
		Assert.Equal(uid, pdc.kTeamMembers[17]);
		Assert.Equal(0, reserve.grid.transform.childCount);
	}

	[Fact]
	public void SellingAReserveTroopPaysTheSellingPrice() {
		string uid = FullTeamAndOneInReserve();
		pdc.cash = 0;
		var reserve = Reserve();

		// Selling the level-1 reserve troop and confirming adds 1000 cash and deletes its saved
		// data.
		Tap(reserve, NewTroopButton.Buttons.SELL);
		popup.OnClickYes();
		Host.Tick(2);

		PlayerDataController.instance = null;
		Assert.Equal(1000, pdc.cash);
		Assert.Equal(0, pdc.GetReserveMembersCount);
		Assert.False(CharacterData.IsSaved(uid));
	}
}
