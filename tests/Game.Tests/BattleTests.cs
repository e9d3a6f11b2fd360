/*
 * Xunit tests for a stage-1 battle built on the test host. BattleScene's constructor resets two
 * listing singletons, puts Tyler in the team and picks stage 1. It also registers the fighter, HUD
 * and particle prefabs and a "Stage1" scene builder, so it must run before StartFight loads that
 * scene. StartFight clicks through the intro dialog, FaceOff places the fighters and HitTaken
 * measures one health drop. BattleTests drives input through JoyStickController and checks damage,
 * the special gauge, switching, winning and losing, plus a few helpers called directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// A stage scene: the battle manager, its HUD prefab, the camera rig, the dialog and versus intro,
// the end screen, and the fighters' prefabs.
public abstract class BattleScene : GameTest {
	/// <summary>
	/// Model name of the current stage, read once stage 1 is set; it builds the minion prefab paths
	/// and the enemy name prefix checked in the first test.
	/// </summary>
	protected string model;

	protected BattleScene() {
		AttackListingData.instance = null;
		StageListingData.instance = null;
		var pdc = PlayerDataController.instance;
		pdc.gangIndex = 0;
		// Gang 0 is expected to field Alex then Tyler, so Tyler is added here as a member of gang
		// 0.
		pdc.AddMember(CharacterListingData.instance.CreateCharacter(1, null, "Tyler"));
		pdc.isTutorial = pdc.isStage0 = false;
		StageListingData.instance.SetCurrentStage(1);
		// Read only after SetCurrentStage(1), so the minion paths below use stage 1's model.
		model = StageListingData.instance.GetCurrentStage().modelName;
		Fighter<CPController>("Prefabs/Characters/Player_Alex");
		Fighter<CPController>("Prefabs/Characters/Player_Tyler");
		// Registers two minion prefabs, "...Minion1" and "...Minion2"; FaceOff later waits for
		// exactly two spawned enemies.
		for (int i = 1; i <= 2; i++) Fighter<CAIEnemy>("Prefabs/Characters/Minions/Enemy_" + model + "Minion" + i);
		Host.RegisterResource("Prefabs/UI/Game Scene UI", GameSceneUI());
		var whirl = Host.Prefab("Special");
		whirl.AddComponent<ParticleSystem>();
		Host.RegisterResource("Zenrodor_Particles/Particles/Special", whirl);
		// The builder registered here runs when StartFight loads "Stage1".
		Host.RegisterScene("Stage1", BuildScene);
	}

	/// <summary>
	/// Builds and registers one fighter prefab named after the last path segment:
	/// "Prefabs/Characters/Player_Alex" gives "Player_Alex", registered under the full path. It
	/// gets physics parts, an Animator child "Model", one AttackLimb child per eAttackLimb value
	/// with its type and a SphereCollider, a RagdollManager and then controller T.
	/// </summary>
	static void Fighter<T>(string path) where T : CBaseCharacterController {
		var go = Host.Prefab(path.Split('/').Last());
		go.AddComponent<BoxCollider>();
		go.AddComponent<Rigidbody>();
		go.AddComponent<MeshRenderer>();
		Child<Animator>(go, "Model");
		foreach (eAttackLimb limb in Enum.GetValues(typeof(eAttackLimb))) {
			var l = Child<AttackLimb>(go, limb.ToString());
			l.type = limb;
			l.gameObject.AddComponent<SphereCollider>();
		}
		go.AddComponent<RagdollManager>();
		go.AddComponent<T>();
		// Only player controllers get joystick input; minions built with CAIEnemy get none.
		if (typeof(T) == typeof(CPController)) go.AddComponent<CJoystickController>();
		Host.RegisterResource(path, go);
	}

	/// <summary>
	/// Builds the HUD prefab. Public fields are set directly and non-public ones through Set by
	/// field name, so each string must match a field of the component. Counts follow the battle:
	/// two enemy stat rows for the two minions, four joystick buttons, three team icons.
	/// </summary>
	static GameObject GameSceneUI() {
		var ui = Host.Prefab("Game Scene UI");
		Child(ui, "PauseButton");
		var life = Child<LifeDisplay>(ui, "LifeDisplay");
		life.playerStats = Child(life.gameObject, "PlayerStats");
		life.playerNameLabel = Child<UILabel>(life.playerStats, "Name");
		life.playerHealthSlider = Child<UISlider>(life.playerStats, "HP");
		for (int i = 0; i < 2; i++) {
			var stats = Child(life.gameObject, "EnemyStats" + i);
			// Each enemy row goes into both lists in the same order, so row i and slider i belong
			// to the same enemy.
			life.enemyStatsList.Add(stats);
			life.enemyHealthSliders.Add(Child<UISlider>(stats, "HP"));
		}
		var joy = Child<JoyStickController>(ui, "JoyStick");
		joy.joyStick = Child<UI2DSprite>(joy.gameObject, "Stick").transform;
		joy.joyStickMarker = Child(joy.gameObject, "Marker").transform;
		// Each child is named after the JoyStickController field it fills.
		foreach (var b in new[] { "attackButton", "guardButton", "specialButton", "switchButton" }) Set(joy, b, Child(joy.gameObject, b));
		var special = Child<SpecialController>(ui, "Special");
		special.gameObject.AddComponent<BoxCollider>();
		// Both gauge colour lists hold the same three colours in the same order.
		Set(special, "_gaugeColors", new List<Color> { Color.yellow, Color.cyan, Color.red });
		Set(special, "_gaugeLerpColors", new List<Color> { Color.yellow, Color.cyan, Color.red });
		Set(special, "_gauge", Child<UISprite>(special.gameObject, "Gauge"));
		Set(special, "_button", Child<UIButton>(special.gameObject, "Button"));
		Set(special, "_circle", Child<UI2DSprite>(special.gameObject, "Circle"));
		Set(special, "_line", Child<UISprite>(special.gameObject, "Line"));
		Set(special, "_icon", Child<UISprite>(special.gameObject, "Icon"));
		var burn = Child(special.gameObject, "Burn");
		Set(special, "_burnEffect", burn.transform);
		Set(special, "_burnEffectParticle", Child<ParticleSystem>(burn, "Particle"));
		Set(special, "_specialGlowEffect", Child<ParticleSystem>(special.gameObject, "Glow"));
		var team = Child<TeamMemberSwitchController>(ui, "Team");
		var icons = new List<TeamMemberIcon>();
		for (int i = 0; i < 3; i++) {
			var icon = Child<TeamMemberIcon>(team.gameObject, "Member" + i);
			icon.gameObject.AddComponent<BoxCollider>();
			Set(icon, "memberIcon", Child<UI2DSprite>(icon.gameObject, "Icon"));
			Set(icon, "memberName", Child<UILabel>(icon.gameObject, "Name"));
			foreach (var s in new[] { "healthSlider", "staminaSlider" }) {
				var slider = Child<CUISlider>(icon.gameObject, s);
				slider.foregroundWidget = Child<UISprite>(slider.gameObject, "Fill");
				// "Fill2" is created but not assigned to any field here.
				Child<UISprite>(slider.gameObject, "Fill2");
				Set(icon, s, slider);
			}
			Set(icon, "cooldownSlider", Child<UISlider>(icon.gameObject, "Cooldown"));
			Set(icon, "_cooldownLabel", Child<UILabel>(icon.gameObject, "CooldownLabel"));
			// Team icons start inactive.
			icon.gameObject.SetActive(false);
			icons.Add(icon);
		}
		Set(team, "teamMembersIcon", icons);
		var tap = Child<TapToStandUp>(ui, "TapToStandUp");
		tap.tapLabel = Child<UILabel>(tap.gameObject, "Label");
		tap.fingerTap1 = Child(tap.gameObject, "Finger1");
		tap.fingerTap2 = Child(tap.gameObject, "Finger2");
		tap.interval = 0.5f;
		var timer = Child<TimerScript>(ui, "Timer");
		timer.timerLabel = Child<UILabel>(timer.gameObject, "Label");
		var damage = Child<DamageManager>(ui, "DamageManager");
		damage.template = Child<TextMesh>(damage.gameObject, "Text").gameObject;
		return ui;
	}

	/// <summary>
	/// Creates the Stage1 scene objects. Most are empty GameObjects known only by their names; the
	/// battle manager carries the spawn manager and a spawn point at (0, 0, 4). The dialog, versus
	/// intro and end screen are wired the same way as the HUD. Derived scenes can override this.
	/// </summary>
	protected virtual void BuildScene() {
		Child<Camera>(new GameObject("Scene"), "NGUICamera");
		var rig = new GameObject("Car Camera Rig");
		var cam = Child<Camera>(rig, "Main Camera");
		cam.tag = "MainCamera";
		cam.gameObject.AddComponent<MyCamera>();
		rig.AddComponent<FixCameraFollow>();
		new GameObject("PlayerTransform");
		new GameObject("TargetMarker").AddComponent<MeshRenderer>();
		new GameObject("SpecialAttackBackground");
		new GameObject("RadialBlurAlt").AddComponent<UI2DSprite>();
		new GameObject("BurnEffectContainer");
		new GameObject("TouchManager").AddComponent<TouchManager>();
		var manager = new GameObject("BattleManager");
		Child(manager, "StartingPosition");
		manager.AddComponent<CBattleManager>();
		// An entrance duration of 0.5 keeps spawn entrances short.
		manager.AddComponent<SpawnManager>().entranceDuration = 0.5f;
		Child<SpawnPoint>(manager, "SpawnPoint").transform.position = new Vector3(0f, 0f, 4f);

		var dialog = new GameObject("Dialog").AddComponent<DialogManager>();
		dialog.root = Child<UISprite>(dialog.gameObject, "Root");
		dialog.bottomAnchor = Child(dialog.gameObject, "Bottom");
		dialog.playerSprite = Child<UI2DSprite>(dialog.gameObject, "Player");
		dialog.enemySprite = Child<UI2DSprite>(dialog.gameObject, "Enemy");
		dialog.clanLogo = Child<UI2DSprite>(dialog.gameObject, "Logo");
		dialog.name = Child<UILabel>(dialog.gameObject, "Name");
		dialog.dialog = Child<UILabel>(dialog.gameObject, "Line");
		dialog.dialogCollider = dialog.gameObject.AddComponent<BoxCollider>();
		var vs = new GameObject("VersusIntro").AddComponent<VersusIntro>();
		Set(vs, "root", Child(vs.gameObject, "Root", false));
		Set(vs, "playerContainer", Child(vs.gameObject, "Players").transform);
		Set(vs, "enemyContainer", Child(vs.gameObject, "Enemies").transform);
		// The three player and three enemy portraits are listed in index order, from Team0 to
		// Team2 and Enemy0 to Enemy2.
		Set(vs, "team", Enumerable.Range(0, 3).Select(i => Child<UI2DSprite>(vs.gameObject, "Team" + i)).ToList());
		Set(vs, "enemyTeam", Enumerable.Range(0, 3).Select(i => Child<UI2DSprite>(vs.gameObject, "Enemy" + i)).ToList());
		Set(vs, "vsLabel", new List<UILabel> { Child<UILabel>(vs.gameObject, "VS") });
		Set(vs, "vsLabelSingle", Child<UILabel>(vs.gameObject, "VSSingle"));
		var vsParticle = Host.Prefab("VSParticle");
		vsParticle.AddComponent<ParticleSystem>();
		Set(vs, "vsParticlePrefab", vsParticle);

		var end = new GameObject("EndScreen").AddComponent<EndScreenManager>();
		// Each end-screen field gets a child of the same name, created with the false flag like
		// the versus root.
		foreach (var f in new[] { "endScreen", "endScreenStatLabels", "loseLabel", "winLabel", "expFrame", "continueButton", "continueButtonLabel", "rematchProceedReturnButton", "rematchButton", "quitButton", "nextButton", "pauseButton", "bloodSplat", "levelLabel" })
			Set(end, f, Child(end.gameObject, f, false));
		// levelLabel is filled by Set above and then gets a UILabel added to it.
		end.levelLabel.AddComponent<UILabel>();
		// Five value labels, Value0 to Value4, are added to the existing list.
		for (int i = 0; i < 5; i++) end.values.Add(Child<UILabel>(end.gameObject, "Value" + i));
		new GameObject("StatsPopup").AddComponent<EndScreenStatsPopupManager>();
	}

	// Loads the stage and clicks through the intro dialog until the waves run.
	protected CBattleManager StartFight() {
		// First waits for the dialog root to show. Then each step runs half a second and clicks
		// the dialog while the intro is unfinished, with a limit of 30. Clicking only when
		// unfinished avoids sending a click after the intro ends.
		Application.LoadLevel("Stage1");
		RunUntil(() => DialogManager.instance.root.gameObject.activeSelf);
		RunUntil(() => {
			Host.Run(0.5f);
			if (!DialogManager.instance.didFinishIntroDialog) DialogManager.instance.OnClickDialog();
			return DialogManager.instance.didFinishIntroDialog;
		}, 30f);
		return CBattleManager.GetInstance();
	}

	protected static List<CAIEnemy> Spawned(CBattleManager battle) {
		// Counts only enemies active in the hierarchy, so entries that are listed but not yet
		// spawned or are disabled are excluded. Every enemy is cast to CAIEnemy.
		return battle.GetEnemies().Cast<CAIEnemy>().Where(e => e.gameObject.activeInHierarchy).ToList();
	}

	// Both sides at arm's length, the enemies standing still unless the test lets them act.
	protected (CPController player, CAIEnemy enemy) FaceOff(CBattleManager battle, bool enemiesAct = false) {
		RunUntil(() => Spawned(battle).Count == 2, 20f);
		var player = battle.activePlayer;
		var enemy = Spawned(battle)[0];
		foreach (var e in Spawned(battle)) {
			e.enabled = enemiesAct;
			e.position = player.position + player.forward * (e == enemy ? 1f : 6f);
		}
		enemy.LookAt(player.position);
		return (player, enemy);
	}

	/// <summary>
	/// Records health, runs the action and waits for the first drop, returning only that drop: 100
	/// before and 92 after gives 8. Any later hits are not counted. The wait relies on the action
	/// landing a hit.
	/// </summary>
	protected static float HitTaken(CBaseCharacterController target, Action act) {
		float before = target.currentHealth;
		act();
		RunUntil(() => target.currentHealth < before);
		return before - target.currentHealth;
	}

}

public class BattleTests : BattleScene {
	[Fact]
	public void MainTargetStageSpawnsTheTeamAndTheStageEnemies() {
		var battle = StartFight();
		RunUntil(() => Spawned(battle).Count == 2, 20f);
		Assert.Equal(new[] { "Alex", "Tyler" }, battle.GetFieldMembers().Select(m => m.cdata.modelName));
		Assert.True(battle.activePlayer.gameObject.activeSelf);
		Assert.False(battle.GetFieldMembers()[1].gameObject.activeSelf);
		Assert.All(battle.GetEnemies(), e => Assert.StartsWith(model + "Minion", e.cdata.modelName));
		Assert.Equal("Alex Delarge", LifeDisplay.instance.playerNameLabel.text);
		// The stage's ambience (scene type and place; stage 1 has no crowd) plays from the start.
		var playing = battle.gameAmbience.GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name);
		Assert.Equal(new[] { "Scene_RoomNight", "Place_Underground" }, playing);
	}

	[Fact]
	public void AttackTakesTheComputedDamageAndABlockTakesLess() {
		// The expected damage below is computed with the critical argument false.
		PlayerDataController.instance.GetMainMember.SetBaseStat(CharacterData.StatType.Bravery, 0f);
		var (player, enemy) = FaceOff(StartFight());
		float hit = HitTaken(enemy, () => JoyStickController.instance.AttackPress());
		// Compared to three decimal places against the formula, using the multiplier of the attack
		// that just landed.
		Assert.Equal(CBaseCharacterController.ComputeDamage(player.attack, player.lastAttackData.attackMultiplier, enemy.defence, false, false), hit, 3);
		Assert.True(player.currentSpecialAttackGaugeValue > 0f);
		// Waits for the pattern to end so the next press starts a new attack.
		RunUntil(() => !player.onAttackPattern);
		enemy.onBlock = true;
		float blocked = HitTaken(enemy, () => JoyStickController.instance.AttackPress());
		Assert.Equal(CBaseCharacterController.ComputeDamage(player.attack, player.lastAttackData.attackMultiplier, enemy.defence, true, false), blocked, 3);
		Assert.True(blocked < hit);

		// Held through a combo, every swing lands its hit once.
		RunUntil(() => !player.onAttackPattern);
		enemy.onBlock = false;
		// For 39 frames attack is pressed; every frame where health fell counts as one hit. The
		// loop ends after frame 40 once the pattern is over. Swings are the growth in
		// attackAnimationCount, so at least 3 swings must match the hits one for one.
		int swings = player.attackAnimationCount, hits = 0, frames = 0;
		float health = enemy.currentHealth;
		RunUntil(() => {
			if (enemy.currentHealth < health) hits++;
			health = enemy.currentHealth;
			if (++frames < 40) JoyStickController.instance.AttackPress();
			return frames > 40 && !player.onAttackPattern;
		});
		swings = player.attackAnimationCount - swings;
		Assert.True(swings >= 3);
		Assert.Equal(swings, hits);
	}

	[Fact]
	public void EnemyAIAttacksThePlayer() {
		var (player, enemy) = FaceOff(StartFight(), true);
		float before = player.currentHealth;
		RunUntil(() => player.currentHealth < before, 20f);
		// At least one spawned enemy must target the player's transform.
		Assert.Contains(player.transform, Spawned(CBattleManager.GetInstance()).Select(e => e.targetCharacter));
		Assert.True(player.currentSpecialAttackGaugeValue > 0f);
	}

	[Fact]
	public void KillingEveryEnemyWinsTheStage() {
		var battle = StartFight();
		var (player, _) = FaceOff(battle);
		// Stats scaled by 0.0001 before the loop.
		foreach (var e in battle.GetEnemies()) e.ApplyStatsMultiplier(0.0001f);
		RunUntil(() => {
			var left = Spawned(battle).Where(e => e.isAlive).ToList();
			// While the player is idle, the first living enemy is moved one unit in front and
			// attacked, until the spawn manager reports the stage finished.
			if (left.Count > 0 && !player.onAttackPattern) {
				left[0].position = player.position + player.forward;
				JoyStickController.instance.AttackPress();
			}
			return battle.spawnManager.isStageFinished;
		}, 30f);
		RunUntil(() => EndScreenManager.instance.didWin);
		// Both minions count as defeated.
		Assert.Equal(2, battle.enemiesDefeated);
		Assert.All(battle.GetEnemies(), e => Assert.False(e.isAlive));
	}

	[Fact]
	public void LosingTheWholeTeamLosesTheStage() {
		var battle = StartFight();
		var (player, _) = FaceOff(battle, true);
		foreach (var m in battle.GetFieldMembers()) m.ApplyStatsMultiplier(0.0001f);
		// Waits until another member is active in Alex's place, then checks Alex is dead.
		RunUntil(() => battle.activePlayer != player && battle.activePlayer.gameObject.activeSelf, 30f);
		Assert.False(player.isAlive);
		RunUntil(() => EndScreenManager.instance.endScreen.activeSelf, 40f);
		Assert.False(EndScreenManager.instance.didWin);
		Assert.All(battle.GetFieldMembers(), m => Assert.False(m.isAlive));
	}

	[Fact]
	public void SwitchBringsTheBenchedFighterAndTheEnemiesRetarget() {
		var battle = StartFight();
		var (alex, _) = FaceOff(battle, true);
		var tyler = (CPController)battle.GetFieldMembers()[1];
		// One second passes before the switch is pressed.
		Host.Run(1f);
		JoyStickController.instance.SwitchDown();
		RunUntil(() => battle.activePlayer == tyler && !TeamMemberSwitchController.instance.isSwitching, 20f);
		Assert.False(alex.gameObject.activeSelf);
		Assert.True(tyler.gameObject.activeSelf);
		Assert.All(Spawned(battle), e => Assert.Equal(tyler.transform, e.targetCharacter));
		Assert.Equal("Tyler", LifeDisplay.instance.playerNameLabel.text);

		// On the bench Alex heals 0.15 of his health a second, whatever the frame rate.
		Set(alex, "_currentHealth", alex.maxHealth * 0.2f);
		Host.Run(1f, 1f / 30f);
		Assert.Equal(0.35f, alex.currentHealthRatio, 2);
	}

	[Fact]
	public void CompanionsGatherOnTheGroundWithinTheGivenRadius() {
		var (player, _) = FaceOff(StartFight());
		var allies = Enumerable.Range(0, 3).Select(i => new GameObject("Ally" + i).AddComponent<CAICompanion>()).ToList();
		allies.ForEach(player.AddCompanion);
		var spot = new Vector3(2f, 0f, 2f);
		player.SetAllPositionAround(spot, 1f);
		// Every companion must be on the ground and within radius 1 of (2, 0, 2).
		Assert.All(allies, a => Assert.True(Vector3.Distance(a.position, spot) <= 1f && a.position.y == 0f));
	}

	[Fact]
	public void DamageNumbersShownTogetherEachKeepTheirOwnText() {
		// A DamageManager built on its own, ticked twice before use.
		var damage = new GameObject("DamageManager").AddComponent<DamageManager>();
		damage.template = Child<TextMesh>(damage.gameObject, "Text").gameObject;
		Host.Tick(2);
		foreach (int hit in new[] { 10, 20, 30 }) {
			damage.ShowDamamge(hit, Vector3.zero, Color.white, false);
			Host.Run(0.2f);
		}
		// Three numbers shown 0.2 s apart must stay active with their own texts; they are sorted
		// so display order does not matter.
		Assert.Equal(new[] { "10", "20", "30" }, damage.textMeshes.Where(t => t.gameObject.activeSelf).Select(t => t.text).OrderBy(t => t));
	}

	[Fact]
	public void SpecialAttackSpendsAGaugeUnitPerHit() {
		var battle = StartFight();
		var (player, enemy) = FaceOff(battle);
		// A gauge of 2 allows a special, and after one pattern its floor must be 1.
		battle.currentSpecialAttackGaugeValue = 2f;
		Assert.True(player.canSpecialAttack);
		float hit = HitTaken(enemy, () => JoyStickController.instance.SpecialDown());
		Assert.Contains(player.lastAttackData.attackType, new[] { "Final", "IdleFinal" });
		RunUntil(() => !player.onSpecialAttackPattern);
		Assert.Equal(1, Mathf.FloorToInt(battle.currentSpecialAttackGaugeValue));
		Assert.True(hit > 0f);

		// StopAttack during a special hit ends the whole pattern: no swing follows.
		JoyStickController.instance.SpecialDown();
		// Stops during the slow motion and then waits 2 s; the swing count must not change.
		RunUntil(() => player.onSpecialAttackSlowMotion);
		int swings = player.attackAnimationCount;
		player.StopAttack();
		Host.Run(2f);
		Assert.Equal(swings, player.attackAnimationCount);
		Assert.False(player.isAttacking || player.onSpecialAttackPattern);
	}

	[Fact]
	public void DamageIsAttackTimesMultiplierLessDefenceBlockedLessCriticalMore() {
		// With the same inputs, a block gives 19, one fifth of 95, and a critical gives 142.5, 1.5
		// times 95. With defence 50 against attack 1 the damage is still 1.
		Assert.Equal(95f, CBaseCharacterController.ComputeDamage(14f, 1.5f, 10f, false, false));
		Assert.Equal(19f, CBaseCharacterController.ComputeDamage(14f, 1.5f, 10f, true, false), 3);
		Assert.Equal(142.5f, CBaseCharacterController.ComputeDamage(14f, 1.5f, 10f, false, true));
		Assert.Equal(1f, CBaseCharacterController.ComputeDamage(1f, 1f, 50f, false, false));
	}

	[Fact]
	public void AttackQueuesFilterByNatureAndFallBackWhenNoneMatch() {
		var fighter = new GameObject("Fighter").AddComponent<CAIEnemy>();
		// Rebuilds the Final and Jab queues with a Ground filter.
		fighter.ResetAttackTypeMapQueue(AttackListingData.AttackNature.Ground, "Final", "Jab");
		var finals = fighter.attackTypeMapC["Final"];
		Assert.NotNull(finals.queueAttackNatures);
		// Draws as many times as Final's queue is long, and every draw must be Ground.
		Assert.All(Enumerable.Range(0, finals.queuedAttackData.Count).Select(_ => finals.GetRandomAttack()), a => Assert.Equal("Ground", a.attackNature));
		var jabs = fighter.attackTypeMapC["Jab"];
		Assert.Null(jabs.queueAttackNatures);
		// Jab has no filter left, so its queue holds as many entries as its unlocked data.
		Assert.Equal(jabs.unlockedDatas.Count, jabs.queuedAttackData.Count);
	}
}
