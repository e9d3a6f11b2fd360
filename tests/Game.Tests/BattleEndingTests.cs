/*
 * Runs whole fights through the game's battle, dialog and end-screen code on hand-built stage
 * scenes, and checks what the player sees and earns. EndingScene's constructor registers fighter
 * and UI prefabs for each model in the character map, registers the scenes, and turns the recruit
 * chance off. Loading a registered scene runs BuildStage, which builds a stage's camera, UI and
 * battle objects and keeps the managers the tests drive. A test sets player data, calls Fight,
 * then moves through the match with PastIntro, Win, TapThrough and Tap while RunUntil and Host.Run
 * advance time. Dispose puts the recruit chance back after each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// A stage scene with the battle's conversations, versus intro, banners and end screens, the team's
// and the stage's fighters registered as prefabs; the fight runs through CBattleManager.
public abstract class EndingScene : GameTest {
	protected PlayerDataController pdc { get { return PlayerDataController.instance; } }
	protected CBattleManager battle { get { return CBattleManager.GetInstance(); } }
	protected DialogManager dialog;
	protected VersusIntro versus;
	protected SpawnManager spawn;
	protected EndScreenManager end;
	protected EndScreenStatsPopupManager recruit;
	protected TroopsLevelUpScript troops;
	protected LevelUpScript levelUp;
	protected GenericPopupManager popups;
	protected readonly List<string> scenesLoaded = new List<string>();

	// The fights here end without the random recruit (a 10% roll in play), so each ends the same way.
	static readonly FieldInfo recruitChance = typeof(EndScreenStatsPopupManager).GetField("RECRUIT_CHANCE", BindingFlags.NonPublic | BindingFlags.Static);
	/// <summary>
	/// Static initializers run before the first constructor zeroes the field, so this holds the
	/// game's own value for Dispose to restore.
	/// </summary>
	static readonly object recruitChanceInPlay = recruitChance.GetValue(null);

	protected EndingScene() {
		AdManager.ResetForTest();
		recruitChance.SetValue(null, 0f);
		// Dropped so a test does not start from the previous test's listings, which would still
		// hold, for example, the current stage that Fight set.
		AttackListingData.instance = null;
		StageListingData.instance = null;
		DialogListingData.instance = null;
		// Gang 0, outside the tutorial and stage 0; the stage-0 test turns isStage0 back on
		// itself.
		pdc.gangIndex = 0;
		pdc.isTutorial = false;
		pdc.isStage0 = false;
		// Each model gets a player prefab, a leader prefab and three minion prefabs. For a model X
		// these are Player_X, Leaders/Enemy_X and Minions/Enemy_XMinion1 to Enemy_XMinion3, all
		// under Prefabs/Characters.
		foreach (string model in CharacterListingData.instance.characterMap.Keys) {
			Host.RegisterResource("Prefabs/Characters/Player_" + model, Fighter<CPController>("Player_" + model));
			Host.RegisterResource("Prefabs/Characters/Leaders/Enemy_" + model, Fighter<CAIEnemy>("Enemy_" + model));
			for (int i = 1; i <= 3; i++)
				Host.RegisterResource("Prefabs/Characters/Minions/Enemy_" + model + "Minion" + i, Fighter<CAIEnemy>("Enemy_" + model + "Minion" + i));
		}
		var ui = Host.Prefab("Game Scene UI");
		// The pause button is parented into the UI prefab before it is registered, so the
		// registered UI carries it.
		Host.Prefab("PauseButton").transform.parent = ui.transform;
		Host.RegisterResource("Prefabs/UI/Game Scene UI", ui);
		var noise = Host.Prefab("WhiteNoiseImages");
		var image = Host.Prefab("Noise");
		image.transform.parent = noise.transform;
		// The Noise image is both a child of the prefab and the first entry of whiteNoiseImages;
		// the retry test checks that this entry turns active.
		noise.AddComponent<WhiteNoiseScript>().whiteNoiseImages.Add(image);
		Host.RegisterResource("Prefabs/UI/WhiteNoiseImages", noise);
		Host.RegisterResource("Prefabs/StagePrefabs/UnlockedMovesContainer2", UnlockedMovesPrefab());
		// Each name is registered with BuildStage as its builder, so loading any of them runs it.
		foreach (string s in new[] { "Stage0-Recruitment", "Stage1", "Stage2", "StageSelect", "MainMenu" })
			Host.RegisterScene(s, BuildStage);
		// Records each loaded level name, so a retry shows up as a second entry.
		Host.onLevelLoaded += scenesLoaded.Add;
	}

	/// <summary>
	/// Gives a fighter prefab its animation, physics and render parts, plus the controller type T.
	/// Only player prefabs also get the joystick and ragdoll components.
	/// </summary>
	static GameObject Fighter<T>(string name) where T : CBaseCharacterController {
		var go = Host.Prefab(name);
		go.AddComponent<Animator>();
		go.AddComponent<Rigidbody>();
		go.AddComponent<CapsuleCollider>();
		go.AddComponent<MeshRenderer>();
		if (typeof(T) == typeof(CPController)) { go.AddComponent<CJoystickController>(); go.AddComponent<RagdollManager>(); }
		go.AddComponent<T>();
		return go;
	}

	/// <summary>
	/// Builds the new-move screen. It has labels named message, name, strength, description and
	/// technique under UIRoot/TopRight, which the won-fight test reads back by name. It also has a
	/// Rig whose FixCameraFollow target the new-move test checks.
	/// </summary>
	GameObject UnlockedMovesPrefab() {
		var go = Host.Prefab("UnlockedMovesContainer2");
		var umc = go.AddComponent<UnlockedMovesController>();
		Child(go, "Rig").AddComponent<FixCameraFollow>();
		umc.invisibleButton = Child<SButton>(go, "InvisibleButton");
		umc.uiRoot = Child(go, "UIRoot").transform;
		umc.topRightAnchorTrans = Child(umc.uiRoot.gameObject, "TopRight").transform;
		foreach (string n in new[] { "message", "name", "strength", "description", "technique" })
			Child<UILabel>(umc.topRightAnchorTrans.gameObject, n);
		umc.messageLabel = umc.topRightAnchorTrans.Find("message").GetComponent<UILabel>();
		umc.shadeSprite = Child<UI2DSprite>(umc.uiRoot.gameObject, "Shade");
		umc.blackCoverSprite = Child<UI2DSprite>(umc.uiRoot.gameObject, "BlackCover");
		umc.unlockedMovesCameraTrans = Child(go, "Camera", false).transform;
		return go;
	}

	/// <summary>
	/// Stocks a stage scene with camera, UI and battle objects, and stores the managers in the
	/// test's fields. Each fight or reload therefore replaces them with the new scene's managers.
	/// </summary>
	protected virtual void BuildStage() {
		// Only stage scenes are built. MainMenu fails the prefix test, and StageSelect, which
		// passes it, is excluded by name, so both load empty.
		if (!Application.loadedLevelName.StartsWith("Stage") || Application.loadedLevelName == "StageSelect") return;
		var cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		new GameObject("Car Camera Rig").AddComponent<FixCameraFollow>();
		new GameObject("PlayerTransform");
		new GameObject("TargetMarker").AddComponent<MeshRenderer>();
		new GameObject("RadialBlurAlt").AddComponent<UI2DSprite>();
		new GameObject("SpecialAttackBackground");
		var root = new GameObject("UI Root");
		// The UI root stays inactive while its children are made and wired, and is switched on at
		// the end. The battle manager, held inactive the same way, is switched on after it, once
		// the spawn manager's references are set.
		root.SetActive(false);
		Child(root, "NGUICamera").AddComponent<Camera>();
		// Fill gives the component's empty fields blank objects. List entries, which Fill does not
		// make, are added by hand below.
		var life = Fill(Child<LifeDisplay>(root, "LifeDisplay"));
		life.enemyStatsList.Add(Child(root, "EnemyStats"));
		Fill(Child<TimerScript>(root, "Timer"));
		var switcher = Child<TeamMemberSwitchController>(root, "TeamMemberSwitch");
		for (int i = 0; i < 3; i++) {
			var icon = Fill(Child<TeamMemberIcon>(switcher.gameObject, "Icon" + i));
			Child<UILabel>(icon.gameObject, "CooldownLabel");
			icon.gameObject.SetActive(false);
			// The switcher's icon list is reached by field name. It gets three icons, each with a
			// cooldown label and each starting inactive.
			Get<List<TeamMemberIcon>>(switcher, "teamMembersIcon").Add(icon);
		}
		Fill(Child<JoyStickController>(root, "JoyStick")).joyStick.gameObject.AddComponent<UI2DSprite>();
		Fill(Child<TapToStandUp>(root, "TapToStandUp"));
		Child<MyCamera>(root, "MyCamera");
		Child<TouchManager>(root, "TouchManager");
		Fill(Child<SpecialController>(root, "Special")).gameObject.AddComponent<BoxCollider>();
		popups = Fill(Child<GenericPopupManager>(root, "GenericPopupManager"));
		// The stage map the fight was chosen on (its manager outlives the map's scene).
		var map = Child(root, "StageMap", false);
		StageSelectScreenManagerV2.instance = Child<StageSelectScreenManagerV2>(map, "Manager");
		for (int i = 0; i < 8; i++) StageSelectScreenManagerV2.instance.pagePoints.Add(Child<PagePointManager>(map, "Page" + i));

		dialog = Fill(Child<DialogManager>(root, "DialogManager"));
		dialog.root = Child<UIWidget>(root, "DialogRoot");
		dialog.root.gameObject.SetActive(false);
		dialog.dialogCollider = Child<BoxCollider>(root, "DialogCollider");

		versus = Child<VersusIntro>(root, "VersusIntro");
		// VersusIntro's references are set by field name; the tests read the root back through
		// versus.Root.
		Set(versus, "root", Child(root, "VersusRoot", false));
		Set(versus, "playerContainer", Child(root, "PlayerContainer").transform);
		Set(versus, "enemyContainer", Child(root, "EnemyContainer").transform);
		Set(versus, "vsLabelSingle", Child<UILabel>(root, "VS"));
		Set(versus, "vsParticlePrefab", Host.Prefab("VSParticle"));
		Get<GameObject>(versus, "vsParticlePrefab").AddComponent<ParticleSystem>();
		for (int i = 0; i < 3; i++) {
			Get<List<UI2DSprite>>(versus, "team").Add(Child<UI2DSprite>(root, "Team" + i));
			Get<List<UI2DSprite>>(versus, "enemyTeam").Add(Child<UI2DSprite>(root, "Enemy" + i));
		}

		var bm = new GameObject("BattleManager");
		bm.SetActive(false);
		Child(bm, "StartingPosition");
		bm.AddComponent<CBattleManager>();
		spawn = bm.AddComponent<SpawnManager>();
		spawn.stageEntrance = Fill(Child<StageEntrance>(root, "StageEntrance"));
		spawn.stageEntrance.transitionInTime = spawn.stageEntrance.transitionOutTime = 0.3f;
		spawn.bossWarning = Fill(Child<BossWarning>(root, "BossWarning"));
		Set(spawn.bossWarning, "_moistSprite", Child<UISprite>(root, "Moist"));
		Set(spawn.bossWarning, "_warningSprite", Child<UISprite>(root, "Warning"));
		Set(spawn.bossWarning, "_bossBattleSprite", Child<UISprite>(root, "BossBattle"));
		spawn.bossWarning.gameObject.SetActive(false);
		spawn.cinematicBackground = Fill(Child<CinematicBackground>(root, "Cinematic"));

		end = Fill(Child<EndScreenManager>(root, "EndScreenManager"));
		// All ten end-screen parts start hidden, so a test can wait for the ones an ending turns
		// on: nextButton after a win, quitButton and rematchButton after a loss, continueButton
		// after the recruit.
		foreach (GameObject g in new[] { end.endScreen, end.endScreenStatLabels, end.loseLabel, end.winLabel, end.expFrame, end.continueButton, end.rematchProceedReturnButton, end.rematchButton, end.quitButton, end.nextButton })
			g.SetActive(false);
		end.levelLabel.AddComponent<UILabel>();
		for (int i = 0; i < 5; i++) end.values.Add(Child<UILabel>(root, "Value" + i));
		for (int i = 0; i < 10; i++) end.expPoints.Add(Child(root, "Exp" + i, false));
		troops = Fill(Child<TroopsLevelUpScript>(root, "TroopsLevelUp"));
		for (int i = 0; i < 3; i++) troops.stageActiveTroops.Add(Fill(Child<StageActiveTroop>(troops.gameObject, "Troop" + i)));
		end.troopsLevelUpScript = troops;
		// Next and continue share the name ContinueButton; rematch becomes RetryButton and quit
		// becomes ReturnButton. Each then gets an EndScreenButtonScript to take the OnClick that
		// Tap sends.
		end.nextButton.name = "ContinueButton";
		end.continueButton.name = "ContinueButton";
		end.rematchButton.name = "RetryButton";
		end.quitButton.name = "ReturnButton";
		foreach (GameObject g in new[] { end.nextButton, end.continueButton, end.rematchButton, end.quitButton })
			g.AddComponent<EndScreenButtonScript>();
		// The recruit popup and its proceed button start hidden; the stage-0 test waits for the
		// button to appear.
		recruit = Fill(Child<EndScreenStatsPopupManager>(root, "Recruit"));
		for (int i = 0; i < 6; i++) recruit.statLabels.Add(Child<UILabel>(root, "Stat" + i));
		recruit.proceedButton.name = "ProceedButton";
		recruit.titleLabel.AddComponent<UILabel>();
		recruit.proceedButton.AddComponent<EndScreenButtonScript>();
		recruit.endScreenStatsPopup.SetActive(false);
		recruit.proceedButton.SetActive(false);
		levelUp = Fill(Child<LevelUpScript>(root, "LevelUp"));
		levelUp.gameObject.AddComponent<BoxCollider>();
		// Six rows of stat, from, to and arrow widgets. The user level-up test reads row 0 and
		// checks that every row is hidden once the popup closes.
		for (int i = 0; i < 6; i++) {
			levelUp.StatLabels.Add(Child<UILabel>(root, "S" + i));
			levelUp.FromLabels.Add(Child<UILabel>(root, "F" + i));
			levelUp.ToLabels.Add(Child<UILabel>(root, "T" + i));
			levelUp.Arrows.Add(Child<UI2DSprite>(root, "A" + i));
		}
		root.SetActive(true);
		bm.SetActive(true);
	}

	// Public and serialized fields left empty get blank objects of their type, as a scene holds.
	protected static T Fill<T>(T c, int depth = 2) where T : Component {
		// Walks from the component's own type up to, but not including, MonoBehaviour or
		// Component. DeclaredOnly lists each level's fields once, so private fields of base
		// classes are reached too.
		for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				// Skips private fields without SerializeField and any field already set, so values
				// wired before the call survive.
				if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(c) != null) continue;
				if (f.FieldType == typeof(GameObject)) f.SetValue(c, Child(c.gameObject, f.Name));
				else if (f.FieldType == typeof(Transform)) f.SetValue(c, Child(c.gameObject, f.Name).transform);
				else if (f.FieldType == typeof(Collider) || f.FieldType == typeof(BoxCollider)) f.SetValue(c, Child<BoxCollider>(c.gameObject, f.Name));
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && !typeof(CBaseCharacterController).IsAssignableFrom(f.FieldType) && depth > 0)
				{
					var part = Fill(Child(c.gameObject, f.Name).AddComponent(f.FieldType), depth - 1);
					if (part is CUISlider) Child<UISprite>(part.gameObject, "Foreground2");
					f.SetValue(c, part);
				}
				else if (f.FieldType == typeof(List<Color>)) f.SetValue(c, new List<Color> { Color.white, Color.yellow, Color.red });
			}
		return c;
	}


	// Starts the fight on the given stage number, as the map sets it up.
	protected void Fight(int stageNumber, PlayerDataController.MatchType matchType = PlayerDataController.MatchType.MainTarget) {
		pdc.matchType = matchType;
		Stage stage = StageListingData.instance.SetCurrentStage(stageNumber);
		// Stored as an int; the win and loss tests compute expected cash from this value.
		pdc.currentFightReward = (int)stage.reward;
		Application.LoadLevel(stage.sceneName);
		Host.Tick();
	}

	protected Conversation Expected(Conversation.ConversationType type) {
		Stage stage = StageListingData.instance.GetCurrentStage();
		return DialogListingData.instance.GetConversation(stage.name, stage.areaIndex, type);
	}

	// Taps each line out (a tap during typing shows the whole line, the next moves on) and
	// returns the lines shown.
	protected List<string> TapThrough(Func<bool> finished) {
		var shown = new List<string>();
		// If finished is already true once text appears, nothing is tapped and the list comes back
		// empty.
		RunUntil(() => dialog.dialog.text.Length > 0);
		while (!finished()) {
			dialog.OnClickDialog();
			// Recorded between the two taps, while the line is shown whole, in the speaker: text
			// form that Lines builds.
			shown.Add(dialog.name.text + ": " + dialog.dialog.text);
			Host.Run(0.1f);
			dialog.OnClickDialog();
			Host.Tick();
		}
		return shown;
	}

	/// <summary>
	/// Builds the expected form of TapThrough's entries. A speaker named Player becomes the
	/// player's name, so a Player line Hi for player name P gives P: Hi.
	/// </summary>
	protected static List<string> Lines(Conversation c, string playerName) {
		return c.dialogs.Select(d => (d.name == "Player" ? playerName : d.name) + ": " + d.dialog).ToList();
	}

	// The fight after the versus intro: the waves run.
	protected void PastIntro() {
		RunUntil(() => dialog.root.gameObject.activeSelf);
		// Skips the opening conversation; the wait after it covers the versus intro that follows,
		// until the first wave has spawned.
		dialog.OnClickSkip();
		RunUntil(() => spawn.activeEnemies.Count > 0);
	}

	// The player attacks, then each enemy takes hits until it falls.
	protected void Win() {
		PastIntro();
		// One attack and a second of play come first. Each outer pass then hits every living
		// active enemy until it falls, and ticks. Later passes reach enemies of later waves, until
		// none the battle lists is alive. ToList takes a copy, so the active list can change while
		// enemies fall.
		JoyStickController.instance.AttackPress();
		Host.Run(1f);
		while (battle.GetEnemies().Any(e => e.isAlive)) {
			foreach (CBaseCharacterController e in spawn.activeEnemies.ToList())
				while (e.isAlive) e.SendMessage("OnHit", battle.activePlayer);
			Host.Tick();
		}
	}

	/// <summary>
	/// Sends OnClick as a UI click would, then ticks once so its effects are in place before the
	/// next check.
	/// </summary>
	protected static void Tap(GameObject button) {
		button.SendMessage("OnClick");
		Host.Tick();
	}

	/// <summary>
	/// Restores the recruit chance read at class load before GameTest's own cleanup.
	/// </summary>
	public override void Dispose() {
		recruitChance.SetValue(null, recruitChanceInPlay);
		base.Dispose();
	}
}

public class BattleEndingTests : EndingScene {
	[Fact]
	public void PlainStageRunsIntroConversationThenVersusIntroThenWaves() {
		Fight(2);
		RunUntil(() => dialog.root.gameObject.activeSelf);
		// The versus intro stays hidden while the intro conversation runs, and no enemy spawns
		// while it is up.
		Assert.False(versus.Root.activeSelf);
		var lines = TapThrough(() => dialog.didFinishIntroDialog);
		Assert.Equal(Lines(Expected(Conversation.ConversationType.INTRO), pdc.GetMember(0).userName), lines);
		Assert.True(dialog.didFinishIntroDialog);
		RunUntil(() => versus.Root.activeSelf);
		Assert.Empty(spawn.activeEnemies);
		RunUntil(() => !versus.Root.activeSelf);
		RunUntil(() => spawn.activeEnemies.Count > 0);
		Assert.True(spawn.stageEntrance.gameObject.activeSelf);
		RunUntil(() => !spawn.stageEntrance.gameObject.activeSelf);
	}

	[Fact]
	public void EveryVersusVariantRunsToItsCallback() {
		Fight(2);
		PastIntro();
		var camera = GameObject.Find("Main Camera").GetComponent<Camera>();
		for (int n = 1; n <= 4; n++) {
			bool done = false;
			// GetMethod without binding flags finds only public methods, so StartIntro1 to
			// StartIntro4 must each be public. Each runs with a callback that sets done.
			typeof(VersusIntro).GetMethod("StartIntro" + n).Invoke(versus, new object[] { (Action)(() => done = true) });
			Host.Run(0.6f);
			// Partway through a variant the main camera sits at depth 11; once the callback has
			// run it is back at 5.
			Assert.Equal(11f, camera.depth);
			RunUntil(() => done);
			Assert.Equal(5f, camera.depth);
		}
	}

	[Fact]
	public void EachFighterAttacksWithTheMovesItsLevelUnlocks() {
		pdc.GetMember(0).level = 3;
		Fight(2);
		PastIntro();
		Func<CBaseCharacterController, IEnumerable<string>> jabs = c => c.attackTypeMapC["Jab"].unlockedDatas.Select(a => a.name);
		// At level 3 the player has three jab moves unlocked; the level-1 enemy has only the first
		// two.
		Assert.Equal(new[] { "Left Jab", "Right Straight", "Low Kick" }, jabs(battle.activePlayer));
		Assert.Equal(1, spawn.activeEnemies[0].level);
		Assert.Equal(new[] { "Left Jab", "Right Straight" }, jabs(spawn.activeEnemies[0]));
	}

	[Fact]
	public void LeaderStageRunsBossConversationAndBossWarning() {
		Fight(5);
		var lines = TapThrough(() => dialog.didFinishBossDialog);
		Assert.Equal(Lines(Expected(Conversation.ConversationType.BOSS), pdc.GetMember(0).userName), lines);
		Assert.True(dialog.didFinishBossDialog);
		RunUntil(() => spawn.activeEnemies.Count > 0);
		// The warning stays hidden through the first wave and appears only after those enemies are
		// killed, with the music switched to the Gangster1 clip.
		Assert.False(spawn.bossWarning.gameObject.activeSelf);
		foreach (CBaseCharacterController e in spawn.activeEnemies.ToList())
			while (e.isAlive) e.SendMessage("OnHit", battle.activePlayer);
		RunUntil(() => spawn.bossWarning.gameObject.activeSelf);
		Assert.Equal("Gangster1", AudioManager.instance.bgmAudioSource.clip.name);
		RunUntil(() => spawn.activeEnemies.Any(e => e.isLeader));
		// The letterboxed camera turns to the leader, then back to the player.
		var follow = end.fixCameraFollow;
		RunUntil(() => follow.target == spawn.activeEnemies.First(e => e.isLeader).transform);
		// Only once the leader's entrance is over does the camera follow the player again.
		RunUntil(() => !SpawnManager.isSomethingHappening);
		Assert.Same(battle.activePlayer.transform, follow.target);
	}

	[Fact]
	public void ATapFinishesTheTypingThenShowsTheNextLineAndSkipEndsTheConversation() {
		Fight(2);
		Conversation intro = Expected(Conversation.ConversationType.INTRO);
		RunUntil(() => dialog.dialog.text.Length > 0);
		// The first line is still typing, so its text is not yet whole; one tap completes it.
		Assert.NotEqual(intro.dialogs[0].dialog, dialog.dialog.text);
		dialog.OnClickDialog();
		Assert.Equal(intro.dialogs[0].dialog, dialog.dialog.text);
		Host.Run(0.1f);
		dialog.OnClickDialog();
		Host.Run(2f);
		Assert.Equal(intro.dialogs[1].dialog, dialog.dialog.text);
		Assert.Equal(pdc.GetMember(0).userName, dialog.name.text);
		// While the conversation runs, the battle ambience plays at 0.15 of its volume. After skip
		// it is back at 1 two seconds later, and the last shown line stays on screen.
		Assert.Equal(0.15f, battle.gameAmbience.relativeVolume);
		dialog.OnClickSkip();
		Assert.True(dialog.didFinishIntroDialog);
		Host.Run(2f);
		Assert.Equal(1f, battle.gameAmbience.relativeVolume);
		Assert.Equal(intro.dialogs[1].dialog, dialog.dialog.text);
		RunUntil(() => versus.Root.activeSelf);
	}

	[Fact]
	public void WonMainTargetPaysOnceLevelsUpShowsTheNewMoveAdvancesTheStageAndEndsWithTheWinConversation() {
		// Stage level 1 and stage 2 as the main target; after the win, tapping next advances
		// stageLevel to 2.
		pdc.stageLevel = 1;
		int cash = pdc.cash;
		Fight(2);
		CharacterData member = pdc.GetMember(0);
		Win();
		RunUntil(() => end.nextButton.activeSelf, 30f);
		// The pay is the stage reward plus 100 per critical bonus point; a reward of 500 with a
		// bonus of 2 gives 700. The same total three seconds later shows it is paid once.
		Assert.Equal(cash + pdc.currentFightReward + battle.criticalBonus * 100, pdc.cash);
		Assert.Equal(2, member.level);
		Assert.True(member.didLevelUp);
		Host.Run(3f);
		Assert.Equal(cash + pdc.currentFightReward + battle.criticalBonus * 100, pdc.cash);

		Tap(end.nextButton);
		Assert.Equal(2, pdc.stageLevel);
		// The troops popup shows the first troop going from level 1 to 2.
		RunUntil(() => troops.stageActiveTroops[0].levelTo.text == "2");
		Assert.Equal("1", troops.stageActiveTroops[0].levelFrom.text);
		troops.OnClickContinue();
		var moves = battle.unlockedMovesController;
		var labels = moves.topRightAnchorTrans.GetComponentsInChildren<UILabel>(true).ToDictionary(l => l.name);
		// The new-move screen names Sweep at 180% strength while the player plays its unlock
		// animation.
		RunUntil(() => labels["name"].text == "Sweep");
		Assert.Equal("180%", labels["strength"].text);
		Assert.True(battle.activePlayer.onUnlockedAnimation);
		moves.OnClickOk();
		// The dialog text is empty once the new-move screen closes; the win conversation then
		// runs, and the stage select loads after it.
		RunUntil(() => dialog.dialog.text == "");
		Assert.Equal(Lines(Expected(Conversation.ConversationType.ENDING_WIN), member.userName), TapThrough(() => dialog.didFinishEndingDialog));
		RunUntil(() => Application.loadedLevelName == "StageSelect");
	}

	[Fact]
	public void RecruitAfterStage0IsSavedAndJoinsOnProceed() {
		pdc.isStage0 = true;
		Fight(0);
		// The prologue's unnamed speaker is the last enemy, by its alter name.
		var lines = Lines(DialogListingData.instance.GetConversation("Prologue", 0, Conversation.ConversationType.INTRO), pdc.GetMember(0).userName);
		Assert.Equal(lines.Select(l => l.Replace("???", battle.GetEnemies().Last().cdata.alterName)), TapThrough(() => dialog.didFinishIntroDialog));
		Win();
		RunUntil(() => recruit.proceedButton.activeSelf);
		CharacterData recruited = recruit.characterAddedData;
		// The recruit is saved, with its alter name as its user name, before proceed is tapped,
		// while the team still counts 1.
		Assert.True(CharacterData.IsSaved(recruited.uid));
		Assert.Equal(recruited.alterName, recruited.userName);
		Assert.Equal(1, pdc.GetTeamMembersCount);
		Tap(recruit.proceedButton);
		Assert.Equal(2, PlayerDataController.instance.GetTeamMembersCount);
		// Clearing the instance makes the pdc reads below go through a new controller instance,
		// not the one the fight changed.
		PlayerDataController.instance = null;
		Assert.Equal(recruited.userName, pdc.GetMember(1).userName);
		Assert.False(pdc.isStage0);
		RunUntil(() => end.continueButton.activeSelf);
	}

	[Fact]
	public void AChallengeFieldsTheChosenOpponentAndIsLostOnTheClockThenReturnLeaves() {
		pdc.enemyBossIndex = 5;
		Fight(1, PlayerDataController.MatchType.Challenge);
		PastIntro();
		Assert.True(TimerScript.instance.gameObject.activeSelf);
		string opponent = CharacterListingData.instance.GetCharacterByIndex(5).modelName;
		// A challenge fields minions of the opponent that enemyBossIndex chooses, two more than
		// the player's active members; one active member gives three.
		Assert.Equal(pdc.GetActiveMembersCount + 2, battle.GetEnemies().Count);
		Assert.All(battle.GetEnemies(), e => Assert.StartsWith(opponent + "Minion", e.cdata.modelName));
		// The clock counts real seconds, also at 30 frames a second.
		float clock = TimerScript.instance.time;
		Host.Run(1f, 1f / 30f);
		// A tolerance of two decimal places is allowed, since thirty frames of 1/30 s add up to
		// one second only up to float rounding.
		Assert.Equal(clock - 1f, TimerScript.instance.time, 2);
		// With one second left the clock runs out. The fight ends as a loss, with no rematch
		// offered and the label at zero.
		TimerScript.instance.time = 1f;
		RunUntil(() => end.quitButton.activeSelf, 30f);
		Assert.False(end.didWin || end.rematchButton.activeSelf);
		Assert.Equal("00 : 00 : 00", TimerScript.instance.timerLabel.text);
		Tap(end.quitButton);
		TapThrough(() => dialog.didFinishEndingDialog);
		RunUntil(() => Application.loadedLevelName == "StageSelect");
	}

	[Fact]
	public void ADailyFightFieldsTheStagesCountOfTheOpponentAndIsWonByDefeatingThem() {
		// Gang index 0 is both the player's gang and the daily opponent here.
		pdc.enemyBossIndex = pdc.gangIndex;
		Fight(1, PlayerDataController.MatchType.DailyQuest);
		Win();
		string opponent = CharacterListingData.instance.GetCharacterByIndex(pdc.gangIndex).modelName;
		// A daily fight's enemy count is the stage's own enemyCount, not the member-based count of
		// a challenge.
		Assert.Equal(StageListingData.instance.GetStage(1).enemyCount, battle.GetEnemies().Count);
		Assert.All(battle.GetEnemies(), e => Assert.StartsWith(opponent + "Minion", e.cdata.modelName));
		RunUntil(() => end.nextButton.activeSelf, 30f);
		Assert.True(end.didWin);
	}

	[Fact]
	public void RetryChargesTheFightCostAndReloadsTheStage() {
		Fight(2);
		// The cost is set after the scene loads and is charged only when rematch is tapped: cash
		// drops by 300 from what it was after the win's pay.
		pdc.currentFightCost = 300;
		Win();
		RunUntil(() => end.rematchButton.activeSelf);
		int paid = pdc.cash;
		Tap(end.rematchButton);
		Assert.True(end.GetComponentInChildren<WhiteNoiseScript>().whiteNoiseImages[0].activeSelf);
		// The first entry is the fight's own load and the second is the reload; stage 2 plays in
		// the Stage1 scene.
		RunUntil(() => scenesLoaded.Count == 2);
		Assert.Equal(paid - 300, pdc.cash);
		Assert.True(pdc.didRetryGameScene);
		// Without an ad, the stat bonus multiplier stays 1.
		Assert.Equal(1f, pdc.adsStatBonusMultiplier);
		Assert.Equal("Stage1", scenesLoaded[1]);
	}

	[Fact]
	public void RetryAfterWatchingAReadiedAdGivesTenPercentStats() {
		Fight(2);
		Win();
		RunUntil(() => end.rematchButton.activeSelf);
		// With an ad readied, rematch first asks through the generic popup. The wait covers its
		// scale-in to full size before yes is clicked, and the watched ad sets the multiplier to
		// 1.1.
		AdManager.Instance.ReadyAdForTest();
		Tap(end.rematchButton);
		RunUntil(() => popups.isShown && popups.PopupPanel.localScale == Vector3.one);
		popups.OnClickYes();
		RunUntil(() => scenesLoaded.Count == 2);
		Assert.Equal(1, AdManager.Instance.adsShown);
		Assert.Equal(1.1f, pdc.adsStatBonusMultiplier);
	}

	[Fact]
	public void XpBarPointsLightOneAfterAnother() {
		// Starting from no experience, the points light one by one: one tick after the first
		// lights, the count is unchanged, and it grows later.
		pdc.userExp = 0;
		Fight(2);
		Win();
		RunUntil(() => end.expPoints[0].activeSelf);
		int lit = end.expPoints.Count(p => p.activeSelf);
		Host.Tick();
		Assert.Equal(lit, end.expPoints.Count(p => p.activeSelf));
		RunUntil(() => end.expPoints.Count(p => p.activeSelf) > lit);
	}

	[Fact]
	public void TheNewMoveShowsTheFighterWhoUnlockedItAndDraggingTurnsThatFighter() {
		CharacterData main = pdc.GetMember(0);
		// Main at level 9 with 89 experience and the new member at 9 experience both level up from
		// this win, to 10 and 2. The new-move screen then shows Second.
		main.level = 9;
		main.exp = 89;
		CharacterData second = CharacterListingData.instance.CreateCharacter(3, null, "Second");
		second.exp = 9;
		pdc.AddMember(second);
		Fight(2);
		Win();
		RunUntil(() => end.nextButton.activeSelf, 30f);
		Assert.Equal(new[] { 10, 2 }, new[] { main.level, second.level });
		Tap(end.nextButton);
		RunUntil(() => troops.continueButton.activeSelf);
		troops.OnClickContinue();
		var moves = battle.unlockedMovesController;
		RunUntil(() => moves.messageLabel.text == "Second Unlocked a New Move!");
		var shown = battle.GetFieldMembers().First(m => m.cdata == second);
		Assert.Same(shown.transform, moves.GetComponentInChildren<FixCameraFollow>().target);
		// The drag works only once the invisible button's onPress handler is in place, so the test
		// waits for it.
		RunUntil(() => Get<Action<bool>>(moves.invisibleButton, "onPress") != null);
		float before = shown.eulerAngles.y;
		// Pressing at x 300 and moving to x 200 drags 100 units to the left, which must change the
		// shown fighter's yaw.
		Host.SetMousePosition(new Vector3(300f, 0f, 0f));
		moves.invisibleButton.SendMessage("OnMouseDown");
		Host.SetMousePosition(new Vector3(200f, 0f, 0f));
		Host.Tick();
		Assert.NotEqual(before, shown.eulerAngles.y);
	}

	[Fact]
	public void UserLevelUpShowsTheLevelThenTheStatsThenTheTroops() {
		// With 99 user experience, the win raises the user to level 2.
		pdc.userExp = 99f;
		Fight(2);
		Win();
		RunUntil(() => end.nextButton.activeSelf, 30f);
		Assert.Equal(2, pdc.userLevel);
		Tap(end.nextButton);
		// The popup's collider is enabled when it is ready for a click; the first click moves from
		// the level page to the stat page.
		RunUntil(() => levelUp.GetComponent<BoxCollider>().enabled);
		Assert.Equal("2", levelUp.CurrentLevelLabel.text);
		levelUp.OnClick();
		RunUntil(() => levelUp.GetComponent<BoxCollider>().enabled);
		var attack = CharacterListingData.instance.statDefaultsMap[CharacterData.StatType.Attack];
		// The attack row shows the level-1 upgrade value as from and twice the level-2 value as
		// to, each rounded.
		Assert.Equal(Mathf.RoundToInt(attack.GetUpgradeStatValue(2) * 2).ToString(), levelUp.ToLabels[0].text);
		Assert.Equal(Mathf.RoundToInt(attack.GetUpgradeStatValue(1)).ToString(), levelUp.FromLabels[0].text);
		levelUp.OnClick();
		RunUntil(() => troops.continueButton.activeSelf);
		// Closed, the popup leaves no stat row showing.
		RunUntil(() => !levelUp.MaxStatLabel.gameObject.activeSelf);
		Assert.All(levelUp.Arrows.Concat<UIWidget>(levelUp.FromLabels).Concat(levelUp.ToLabels), w => Assert.False(w.gameObject.activeSelf));
	}

	[Fact]
	public void LossPaysATenthShowsRematchAndQuitAndReturnsAfterTheLoseConversation() {
		int cash = pdc.cash;
		Fight(2);
		PastIntro();
		var enemy = spawn.activeEnemies[0];
		enemy.lastOnTriggerObjectHit = enemy.gameObject;	// as its landed hits set it
		while (battle.activePlayer.isAlive) battle.activePlayer.SendMessage("OnHit", enemy);
		RunUntil(() => end.quitButton.activeSelf, 30f);
		Assert.True(end.loseLabel.activeSelf && end.rematchButton.activeSelf);
		// A loss pays a tenth of the reward plus 10 per critical bonus point, rounded; a reward of
		// 500 with a bonus of 2 gives 50 + 20 = 70.
		Assert.Equal(cash + Mathf.RoundToInt(pdc.currentFightReward * 0.1f + battle.criticalBonus * 10f), pdc.cash);
		Tap(end.quitButton);
		Assert.Equal(Lines(Expected(Conversation.ConversationType.ENDING_LOSE), pdc.GetMember(0).userName), TapThrough(() => dialog.didFinishEndingDialog));
		RunUntil(() => Application.loadedLevelName == "StageSelect");
	}

	[Fact]
	public void ADevicesKeysNeitherWinTheFightNorPayTheRewardAgainNorRaiseTheLevel() {
		Fight(2);
		// W is pressed during the fight and again after the win, and RightBracket once. None of
		// them ends the fight, raises the user level or pays the reward again.
		Host.PressKey(KeyCode.W);
		Host.Run(1f);
		Assert.False(end.isOnEndScreen);
		Host.PressKey(KeyCode.RightBracket);
		Host.Tick();
		Assert.Equal(1, pdc.userLevel);
		Win();
		RunUntil(() => end.nextButton.activeSelf, 30f);
		int paid = pdc.cash;
		Host.PressKey(KeyCode.W);
		Host.Run(5f);
		Assert.Equal(paid, pdc.cash);
	}

	[Fact]
	public void ThePausedGamesTroopsPopupStillShowsItsContinueLabel() {
		Fight(2);
		Win();
		RunUntil(() => end.nextButton.activeSelf, 30f);
		// Paused before next is tapped; the troops popup's continue label must still come up.
		PauseManager.instance.SetPaused(true);
		Tap(end.nextButton);
		RunUntil(() => troops.continueButtonLabel.gameObject.activeSelf);
	}
}
