/*
 * Runs the exercise scene and the fight club screen end to end in the headless engine. The
 * constructor saves one member called "Rocky", builds that member's training dummy as a resource
 * and registers "Exercise_IK" with BuildScene as its builder. Each load then runs BuildScene,
 * which refills the cam, manager and buttons fields that the tests read. For that reason
 * spawnHeight must be set before Load. FightClubTests builds its scene inline and drives it by
 * sending OnClick to objects found by name.
 */
using System;
using System.Collections.Generic;
using RootMotion.FinalIK;
using RootMotion.FinalIK.Demos;
using UnityEngine;
using Xunit;

public class ExerciseTests : GameTest {
	ExerciseManager manager;
	Camera cam;
	/// <summary>
	/// Maps each slot or stop button ID to its GameObject. BuildScene writes it through the
	/// indexer, so the scene rebuilt after a reload replaces the entries rather than throwing on a
	/// duplicate key.
	/// </summary>
	readonly Dictionary<ExerciseButtonScript.Button, GameObject> buttons = new Dictionary<ExerciseButtonScript.Button, GameObject>();
	/// <summary>
	/// Cash in the save once the member is added; every cash assertion in these tests counts from
	/// this value.
	/// </summary>
	int startCash;
	/// <summary>
	/// Read by BuildScene when the scene loads, so a test has to set it before Load; it stays 0
	/// unless a test sets it.
	/// </summary>
	float spawnHeight;

	public ExerciseTests() {
		AdManager.ResetForTest();
		var member = CharacterListingData.instance.CreateCharacter(0, PlayerDataController.instance.GetRandomUID(), "Rocky");
		PlayerDataController.instance.AddMember(member);
		startCash = PlayerDataController.instance.cash;

		// The training dummy: animator in Idle, IK, ragdoll, the body sensors and a hips bone on the Ragdoll layer.
		var dummy = Host.Prefab("IK_" + member.modelName);
		dummy.AddComponent<Animator>().Play("Idle");
		dummy.AddComponent<FullBodyBipedIK>();
		dummy.AddComponent<Rigidbody>().isKinematic = true;
		dummy.AddComponent<RagdollHelper>();
		dummy.AddComponent<HitReaction>();
		Child<SkinnedMeshRenderer>(dummy, "Mesh");
		var hips = Child<BoxCollider>(dummy, "Hips");
		hips.gameObject.layer = LayerMask.NameToLayer("Ragdoll");
		hips.transform.localPosition = new Vector3(0, 1, 0);
		hips.size = new Vector3(0.4f, 0.3f, 0.3f);
		// The left leg sensor gets a collider, a renderer and a ClickableQuadButton that sends
		// "ReactToHit" to its own transform; the sensor test clicks it and expects hit index 9.
		var leg = Child<HitReactionSensor>(dummy, "LeftLegSensor");
		leg.name = "Left Leg";
		leg.transform.localPosition = new Vector3(-0.2f, 0.4f, 0);
		leg.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.4f, 0.2f);
		leg.gameObject.AddComponent<MeshRenderer>();
		var quad = leg.gameObject.AddComponent<ClickableQuadButton>();
		quad.target = leg.transform;
		quad.messageName = "ReactToHit";
		dummy.AddComponent<ExerciseDummyController>();
		// Registered under the path the game loads for this member's model name.
		Host.RegisterResource("Prefabs/IKCharacters/IK_" + member.modelName, dummy);

		Host.RegisterScene("Exercise_IK", BuildScene);
		Host.RegisterScene("StageSelect");
	}

	void BuildScene() {
		var root = new GameObject("Exercise");
		cam = Child<Camera>(root, "Main Camera");
		cam.gameObject.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 1, -3);
		cam.gameObject.AddComponent<CCameraFollow>();
		var ground = Child<BoxCollider>(root, "Ground");
		ground.gameObject.layer = 11;
		ground.transform.position = new Vector3(0, -0.5f, 0);
		ground.size = new Vector3(20, 1, 20);

		// Created inactive so that the template is in place before DamageManager's Awake and
		// OnEnable run on SetActive(true).
		var damage = Child(root, "DamageManager", false);
		damage.AddComponent<DamageManager>().template = Child<TextMesh>(damage, "Text").gameObject;
		damage.SetActive(true);

		var sound = Child<ExerciseSoundManager>(root, "Sound");
		// One AudioSource serves all five channels.
		sound.voiceAudioSource = sound.hitAudioSource = sound.cashAudioSource = sound.footstepAudioSource = sound.uiAudioSource = sound.gameObject.AddComponent<AudioSource>();
		// Each effect list gets ten loaded clips, Clip0 to Clip9.
		foreach (var list in new[] { sound.faceHitSFXList, sound.bodyHitSFXList, sound.voiceSFXList, sound.evadeSFXList, sound.footstepSFXList, sound.cashSFX })
			for (int i = 0; i < 10; i++) list.Add(Resources.Load<AudioClip>("Audio/SFX/Clip" + i));

		// The UI stays inactive until every field below is set and the controller is live; it is
		// activated last.
		var ui = Child(root, "UI", false);
		manager = ui.AddComponent<ExerciseManager>();
		manager.nameLabel = Child<UILabel>(ui, "Name");
		manager.cashLabel = Child<UILabel>(ui, "Cash");
		// Eight slots, each with an exercise label, a reps label and an inactive cooldown button;
		// One + 7 is the Eight key that the ad test looks up.
		for (int i = 0; i < 8; i++) {
			manager.exerciseLabels.Add(Child<UILabel>(ui, "Exercise" + i));
			manager.repLabels.Add(Child<UILabel>(ui, "Reps" + i));
			var slot = Child(ui, "Cooldown" + i, false);
			slot.AddComponent<ExerciseButtonScript>().buttonID = ExerciseButtonScript.Button.One + i;
			buttons[ExerciseButtonScript.Button.One + i] = slot;
			manager.cooldownButtons.Add(slot);
		}
		var stop = Child<ExerciseButtonScript>(ui, "Stop");
		stop.buttonID = ExerciseButtonScript.Button.StopExercise;
		buttons[stop.buttonID] = stop.gameObject;

		var controller = Child(root, "Controller", false);
		var exercise = controller.AddComponent<ExerciseController>();
		exercise.uiCam = cam;
		exercise.spawnPoint = Child(root, "SpawnPoint").transform;
		// Places the spawn point at height spawnHeight, for example (0, 1, 0) in the walking test.
		exercise.spawnPoint.position = new Vector3(0, spawnHeight, 0);
		controller.SetActive(true);
		ui.SetActive(true);
	}

	ExerciseDummyController Dummy { get { return ExerciseDummyController.instance; } }
	/// <summary>
	/// Reads "done/target" such as "0/10", or "mm:ss" while the slot cools down.
	/// </summary>
	string Reps(int slot) { return manager.repLabels[slot].text; }

	void Load() {
		Application.LoadLevel("Exercise_IK");
		// Gives the freshly loaded scene 1.1 seconds of game time before a test asserts on it.
		Host.Run(1.1f);
	}

	// Taps the dummy (off the UI) until the condition holds, each tap once a block or an evade is over.
	void TapUntil(Func<bool> condition) {
		// Each pass clicks the screen origin, away from the UI, then waits 2.1 seconds so a block
		// or evade can finish; after 100 taps the test fails.
		for (int taps = 0; !condition(); taps++) {
			Assert.True(taps < 100, "too many taps");
			Host.Click(Vector3.zero);
			Host.Run(2.1f);
		}
	}

	[Fact]
	public void TapsCompleteTheHitExerciseOncePayingAndCoolingDownAcrossAReload() {
		// Halfway through (5/10) nothing is paid yet. Finishing flips the slot to a countdown just
		// under 60 minutes and shows its button. Five more clicks 0.6 seconds apart bring cash to
		// 1000 above the start.
		Load();
		Assert.Equal("Rocky", manager.nameLabel.text);
		Assert.Equal("Hit", manager.exerciseLabels[0].text);
		Assert.Equal("0/10", Reps(0));
		TapUntil(() => Reps(0) == "5/10");
		Assert.Equal(startCash, PlayerDataController.instance.cash);
		TapUntil(() => manager.exerciseLabels[0].text != "Hit");
		Assert.Equal("Cooldown:", manager.exerciseLabels[0].text);
		Assert.Matches("^59:5[0-9]$", Reps(0));
		Assert.True(buttons[ExerciseButtonScript.Button.One].activeSelf);
		for (int i = 0; i < 5; i++) { Host.Click(); Host.Run(0.6f); }
		Assert.Equal(startCash + 1000, PlayerDataController.instance.cash);

		// Clearing the singletons and reloading prefs makes the next reads come from the save.
		// There, slot 0 has one completion, and the cooldown and cash are still in place after the
		// scene loads again.
		ResetCatalogues();
		Host.ReloadPrefs();
		Assert.Equal(new List<int> { 1, 0, 0, 0, 0, 0, 0, 0 }, PlayerDataController.instance.exerciseProgress);
		Load();
		Assert.Equal("Cooldown:", manager.exerciseLabels[0].text);
		Assert.True(buttons[ExerciseButtonScript.Button.One].activeSelf);
		Assert.Equal(startCash + 1000, PlayerDataController.instance.cash);

		// Cleared, the exercise comes back with a higher target: 10 + 1 * 10 / 2.
		buttons[ExerciseButtonScript.Button.One].SendMessage("OnClick");
		Host.Tick();
		Assert.Equal("Hit", manager.exerciseLabels[0].text);
		Assert.Equal("0/15", Reps(0));
	}

	[Fact]
	public void SlotButtonClearsThatCooldownEvenOnTheEighthSlotThenShowsAnAd() {
		// All eight cooldowns are stored as date strings. Only slot 7 lies 30 minutes ahead, so
		// its countdown shows 29 or 30 minutes depending on how long the load took.
		var cooldowns = new List<string>();
		for (int i = 0; i < 8; i++) cooldowns.Add((i == 7 ? DateTime.Now.AddMinutes(30) : DateTime.Now).ToString());
		PlayerDataController.instance.exerciseCooldowns = cooldowns;
		Load();
		var eight = buttons[ExerciseButtonScript.Button.Eight];
		Assert.True(eight.activeSelf);
		Assert.Equal("Cooldown:", manager.exerciseLabels[7].text);
		Assert.Matches("^(29|30):[0-5][0-9]$", Reps(7));

		// With an ad ready, the Eight button clears the cooldown, restores the "Throw" exercise at
		// 0/2, counts one shown ad and stores a cooldown that is not in the future.
		AdManager.Instance.ReadyAdForTest();
		eight.SendMessage("OnClick");
		Host.Tick();
		Assert.False(eight.activeSelf);
		Assert.Equal("Throw", manager.exerciseLabels[7].text);
		Assert.Equal("0/2", Reps(7));
		Assert.Equal(1, AdManager.Instance.adsShown);
		Assert.True((Convert.ToDateTime(PlayerDataController.instance.exerciseCooldowns[7]) - DateTime.Now).TotalSeconds <= 0);
	}

	[Fact]
	public void DroppedCashIsPickedUpByATapOrAfterFiveSeconds() {
		// The Bill1 prefab worth ten per pickup; the scene fills a "Cash Pool" of 50 of them from
		// this resource.
		var bill = Host.Prefab("Bill1");
		bill.tag = "Item";
		bill.layer = LayerMask.NameToLayer("PickupItem");
		bill.AddComponent<Rigidbody>();
		bill.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
		bill.AddComponent<CashSensor>().amount = CashSensor.CashAmount.TEN;
		Host.RegisterResource("Prefabs/ExerciseItems/Bill1", bill);
		Load();
		var pool = GameObject.Find("Cash Pool").transform;
		Assert.Equal(50, pool.childCount);
		// dropped lists the active pool bills, and shown parses the cash label with commas
		// removed, so "1,010" reads as 1010.
		Func<List<GameObject>> dropped = () => { var l = new List<GameObject>(); foreach (Transform t in pool) if (t.gameObject.activeSelf) l.Add(t.gameObject); return l; };
		Func<int> shown = () => int.Parse(manager.cashLabel.text.Replace(",", ""));
		TapUntil(() => dropped().Count > 0);
		int bills = dropped().Count;
		// Untouched bills must all be collected within six seconds, and each one adds 10 to the
		// label.
		RunUntil(() => dropped().Count == 0, 6f);
		Host.Tick();
		Assert.Equal(startCash + 10 * bills, shown());

		TapUntil(() => dropped().Count > 0);
		int before = shown();
		// Tapping a bill at its screen position collects it within two frames. The stop button
		// then saves the shown cash and returns to StageSelect with its music.
		Host.Click(cam.WorldToScreenPoint(dropped()[0].transform.position));
		Host.Tick(2);
		Assert.Equal(before + 10, shown());
		buttons[ExerciseButtonScript.Button.StopExercise].SendMessage("OnClick");
		Assert.Equal(shown(), PlayerDataController.instance.cash);
		RunUntil(() => Application.loadedLevelName == "StageSelect");
		Assert.Equal("Gangster3", AudioManager.instance.bgmAudioSource.clip.name);
	}

	[Fact]
	public void ASensorTappedThroughItsQuadButtonMakesTheDummyReact() {
		Application.LoadLevel("Exercise_IK");
		// Forty frames stand in for Load here before the sensor is clicked through its quad
		// button.
		Host.Tick(40);
		Host.Click(cam.WorldToScreenPoint(GameObject.Find("LeftLegSensor").transform.position));
		Host.Tick();
		Assert.Equal(9, Dummy.IKAnimator.GetInteger("HitSensorIndex"));
	}

	[Fact]
	public void HoldingTheRagdollLiftsItAndReleasingCountsAThrow() {
		Load();
		// Pressing on the hips' screen point for 1.5 seconds ragdolls the dummy and turns IK off.
		// Releasing restores both and counts one throw in slot 7, "1/2".
		var hips = cam.WorldToScreenPoint(GameObject.Find("Hips").transform.position);
		Host.SetMousePosition(hips);
		Host.PressMouse();
		Host.Run(1.5f);
		Assert.True(Dummy.GetComponent<RagdollHelper>().ragdolled);
		Assert.False(Dummy.FBBipedIK.enabled);
		Host.ReleaseMouse();
		Host.Run(1.5f);
		Assert.False(Dummy.GetComponent<RagdollHelper>().ragdolled);
		Assert.True(Dummy.FBBipedIK.enabled);
		Assert.Equal("1/2", Reps(7));
	}

	[Fact]
	public void AShovedDummyTurnsToItsHigherSpawnPointOverFramesAndWalks() {
		// The spawn point is at (0, 1, 0) and the dummy is pushed to (3, 0, 0). After 30 frames it
		// must face the spawn within 5 degrees and be moving.
		spawnHeight = 1f;
		Load();
		Dummy.transform.position = new Vector3(3, 0, 0);
		Host.Tick(30);
		Vector3 toSpawn = new Vector3(0, 1, 0) - Dummy.transform.position;
		// The height gap is dropped, so only the horizontal heading counts; from (3, 0, 0) this
		// would be (-3, 0, 0).
		toSpawn.y = 0;
		Assert.True(Vector3.Angle(Dummy.transform.forward, toSpawn) <= 5);
		Assert.True(Dummy.IKAnimator.GetBool("Move"));
	}
}

public class FightClubTests : GameTest {
	public FightClubTests() {
		Host.RegisterScene("MainMenu");
		Host.RegisterScene("FightClub", () => {
			var root = new GameObject("FightClub");
			var manager = root.AddComponent<FightClubManager>();
			manager.notice = Child(root, "Notice", false);
			manager.checkMark = Child(manager.notice, "CheckMark");
			for (int i = 0; i < 3; i++) manager.fightButtons.Add(Child<UI2DSprite>(root, "Button" + i));
			foreach (var name in new[] { "Back", "Panel" }) Child(root, name);
			foreach (var name in new[] { "Check", "Agree", "Cancel" }) Child(manager.notice, name);
			// GetComponentsInChildren(true) includes the root and the inactive Notice children, so
			// every object here gets a button script.
			foreach (var t in root.GetComponentsInChildren<Transform>(true)) t.gameObject.AddComponent<FightClubButtonScript>();
		});
	}

	/// <summary>
	/// GameObject.Find sees only active objects, so Check, Agree and Cancel can be tapped only
	/// while the notice is shown.
	/// </summary>
	static void Tap(string name) {
		GameObject.Find(name).SendMessage("OnClick");
		Host.Tick();
	}

	[Fact]
	public void PickingAFightShadesTheOthersAndAgreeKeepsTheNoticeChoice() {
		Application.LoadLevel("FightClub");
		// Choosing the middle fight leaves it white and turns the other two gray.
		Tap("Button1");
		var buttons = FightClubManager.instance.fightButtons;
		Assert.Equal(new[] { Color.gray, Color.white, Color.gray }, new[] { buttons[0].color, buttons[1].color, buttons[2].color });

		Tap("Panel");
		var checkMark = FightClubManager.instance.checkMark;
		Assert.False(checkMark.activeSelf);
		Tap("Check");
		Assert.True(checkMark.activeSelf);
		Tap("Cancel");
		Assert.True(FightClubManager.instance.showNotice);
		Tap("Panel");
		Tap("Agree");
		// Find also returns null for an inactive Notice, so this holds whether Agree hid it or
		// destroyed it.
		Assert.Null(GameObject.Find("Notice"));
		Assert.False(FightClubManager.instance.showNotice);

		// After a prefs reload and a fresh scene, Panel no longer shows the notice, which means
		// the Agree choice was saved.
		Host.ReloadPrefs();
		ResetCatalogues();
		Application.LoadLevel("FightClub");
		Tap("Panel");
		Assert.Null(GameObject.Find("Notice"));

		Tap("Back");
		RunUntil(() => Application.loadedLevelName == "MainMenu");
	}
}
