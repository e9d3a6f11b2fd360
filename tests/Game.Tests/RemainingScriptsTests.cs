/*
 * Builds small scenes in code for the game's minor scripts and prototypes, steps them through Host
 * and checks what each script changed. Components that read their fields at startup are added to
 * inactive children, set up, then activated, because Unity runs Awake and OnEnable only once an
 * object is active. Host.Run advances simulated seconds and Host.Tick single frames. Assertions
 * placed between runs depend on how much time has passed, so moving a Run shifts which effects
 * have already happened. Scene loads through Host.RegisterScene check what outlives a scene.
 */
using System.Globalization;
using System.Reflection;
using RootMotion.FinalIK;
using UnityEngine;
using Xunit;

// The small scripts, a group a test: each runs on a built object for some frames.
public class RemainingScriptsTests : GameTest {

	[Fact]
	public void EffectsChangeWhatTheyClaimTo() {
		var root = new GameObject("UI");
		var glowSprite = Child<UI2DSprite>(root, "Glow");
		glowSprite.width = 100;
		// GlowAnimation is added while its object is inactive, so its sprite is assigned before
		// the component first runs. Glitched and Particles below use the same order.
		var glow = Child(root, "GlowAnimation", false).AddComponent<GlowAnimation>();
		glow.sprite = glowSprite;
		glow.gameObject.SetActive(true);
		var button = Child<ButtonScalingEffect>(root, "Button");
		var buttonGlow = Child<ButtonGlowEffect>(root, "ButtonGlow");
		buttonGlow.glowSprite = Child<UI2DSprite>(buttonGlow.gameObject, "Sprite");
		// Starting at alpha 0 lets the later alpha > 0 check show that the effect raised it.
		buttonGlow.glowSprite.alpha = 0f;
		var blinkSprite = Child<UI2DSprite>(root, "Tap");
		Child<BlinkLabel>(root, "Blink").sprite = blinkSprite;
		var timed = Child<MeshRenderer>(root, "Timed").gameObject.AddComponent<Timed>();
		var spinner = Child<MK_RotateObject>(root, "Spinner");
		spinner.speed = 2f;
		var score = Child<TextMesh>(root, "Score").gameObject.AddComponent<ScoreTextScript>();
		var toggle = Child<ToggleChild>(root, "Toggle");
		toggle.item = Child(root, "Item", false);
		// item starts inactive and Other active, so the click's effect shows as both flipping.
		toggle.otherItems = new System.Collections.Generic.List<GameObject> { Child(root, "Other") };
		var sorted = Child<MeshRenderer>(root, "Sorted");
		sorted.gameObject.AddComponent<senddata>();
		var sorting = sorted.gameObject.AddComponent<SortingLayer>();
		sorting.sortingLayer = "Front";
		sorting.sortingIndex = 7;
		var aura = Child<AuraForceRotation>(root, "Aura");
		aura.rotation = new Vector3(0, 90, 0);
		aura.parentIndexToLookAt = 0;
		Child<Animator>(root, "Spectator").gameObject.AddComponent<SpectatorScript>();
		var glitched = Child(root, "Glitched", false);
		var skin = Child<SkinnedMeshRenderer>(glitched, "Skin");
		var original = skin.material.shader;
		glitched.AddComponent<GlitchViaMaterial>();
		glitched.SetActive(true);
		new GameObject("Camera").AddComponent<Camera>().tag = "MainCamera";
		new GameObject("Ground").AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
		var fighter = new GameObject("Fighter");
		// The hips sit above the 100 x 1 x 100 ground box, which is centred at the origin, so its
		// top face is at y 0.5, where dust is expected.
		Child(fighter, "mixamorig:Hips").transform.position = new Vector3(1, 2, -1);
		var bar = Child<SpriteRenderer>(fighter, "StatusBar");
		var hp = Child<SpriteRenderer>(bar.gameObject, "HP");
		bar.gameObject.AddComponent<StatusBarDisplay>().hpBar = hp;
		var dust = Child<ParticleGroundLocator>(fighter, "Dust");
		var fx = Child(root, "Particles", false);
		var hit = Child<ParticleEmitter>(fx, "_hit");
		var sweat = Child<ParticleSystem>(fx, "_sweat");
		fx.AddComponent<ParticleManager>();
		fx.SetActive(true);
		var spark = Host.Prefab("Spark");
		spark.AddComponent<ParticleSystem>();
		// Registered under this resource path for the later PlayParticle calls that name Spark.
		Host.RegisterResource("Zenrodor_Particles/Particles/Spark", spark);
		// After the A key and the first run, exactly one playing system is expected in Particle
		// Pool at this pool's position, Vector3.up.
		Child<ParticleMan.ParticlePool>(root, "Pool").transform.position = Vector3.up;
		Host.PressKey(KeyCode.A);
		new GameObject("PlayerTransform").transform.position = new Vector3(10, 0, -5);
		var fan = new GameObject("Fan");
		fan.transform.position = new Vector3(5, 3, 0);
		Child<MeshRenderer>(fan, "Body");
		fan.AddComponent<Animation>().AddClip(new AnimationClip(), "idle");
		fan.AddComponent<AudienceScript>();
		// One triangle of three vertices is shared by both rocks, so the combined mesh has six.
		var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
		var rocks = new GameObject("Rocks");
		var stone = new Material(Shader.Find("Diffuse"));
		for (int i = 0; i < 2; i++) {
			var rock = Child<MeshFilter>(rocks, "Rock");
			rock.sharedMesh = mesh;
			// Rock 0 sits at x 0 and rock 1 at x 2.
			rock.transform.position = Vector3.right * 2 * i;
			rock.gameObject.AddComponent<MeshRenderer>().sharedMaterial = stone;
		}
		rocks.AddComponent<CombineChildren>();
		var water = new GameObject("Water");
		var reflection = water.AddComponent<PlanarReflection>();
		var tile = Child<WaterTile>(water, "Tile");
		Host.Run(0.3f);
		Assert.Equal(11, hp.sortingOrder);
		Assert.Equal(new Vector3(0, 0.5f, 0), dust.transform.position);
		ParticleManager.instance.PlayAt("_hit", Vector3.one);
		ParticleManager.instance.Play(Vector3.up);
		Assert.True(hit.particleCount > 0 && sweat.isPlaying);
		Assert.Single(GameObject.Find("Particle Pool").GetComponentsInChildren<ParticleSystem>(), p => p.isPlaying && p.transform.position == Vector3.up);
		// A copy played on a parent goes with it; the next play takes another copy.
		var holder = new GameObject("Holder");
		ParticleMan.ParticleMan.instance.PlayParticle("Spark", Vector3.zero, Quaternion.identity, holder.transform);
		Object.Destroy(holder);
		// The tick lets Destroy take effect at the end of the frame, so the holder and the copy
		// parented to it are gone before the next play.
		Host.Tick();
		ParticleMan.ParticleMan.instance.PlayParticle("Spark", Vector3.right);
		Assert.Single(GameObject.Find("Particle Pool").GetComponentsInChildren<ParticleSystem>(), p => p.isPlaying && p.transform.position == Vector3.right);
		// Vertex 4 is the second rock's vertex 1, Vector3.right, moved by its offset of 2: (1,0,0)
		// + (2,0,0) = (3,0,0).
		Assert.Equal(new Vector3(3, 0, 0), rocks.GetComponent<MeshFilter>().sharedMesh.vertices[4]);
		Assert.Same(reflection, tile.reflection);
		Assert.InRange(glowSprite.width, 101, 163);
		Assert.True(blinkSprite.alpha < 1f);
		Host.Run(0.5f);
		Assert.True(button.transform.localScale.x > 1f);
		Assert.True(buttonGlow.glowSprite.alpha > 0f);
		Assert.True(timed.m_fTime > 0f);
		// The material's _Amount is expected to match m_fTime to three decimals.
		Assert.Equal(timed.m_fTime, timed.GetComponent<Renderer>().material.GetFloat("_Amount"), 3);
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(0f, spinner.transform.eulerAngles.y)) > 1f);
		bool glitchSeen = false;
		// The glitch may switch on at any frame. Up to 120 frames are ticked until the skin's
		// shader differs from the one saved before GlitchViaMaterial was added.
		for (int i = 0; i < 120 && !glitchSeen; i++) { Host.Tick(); glitchSeen = skin.material.shader != original; }
		Assert.True(glitchSeen);
		Assert.Equal(new[] { "Front", "7" }, new[] { sorted.sortingLayerName, sorted.sortingOrder.ToString() });
		Assert.Equal(90f, aura.transform.eulerAngles.y, 3);
		toggle.SendMessage("OnClick");
		Assert.True(toggle.item.activeSelf);
		Assert.False(toggle.otherItems[0].activeSelf);
		Host.Run(0.3f);
		// score == null uses Unity's overloaded equality, which is true for a destroyed object.
		// The ScoreTextScript is expected to be gone after this further 0.3 seconds.
		Assert.True(score == null);
		// From the fan at (5,3,0) to PlayerTransform at (10,0,-5) is (5,-3,-5). Flattened to
		// (5,0,-5), it points along (1,0,-1).
		Assert.True(Vector3.Angle(fan.transform.forward, new Vector3(1, 0, -1)) < 1f);
		var dojo = new GameObject("Dojo");
		var floor = Child<MeshRenderer>(dojo, "Floor");
		floor.lightmapIndex = 0;
		LightmapSettings.lightmaps = new[] { new LightmapData() };
		var link = dojo.AddComponent<LightmapLink>();
		// The index 0 saved here is restored by BindInfo after being cleared to -1.
		link.SaveInfo(dojo.transform);
		floor.lightmapIndex = -1;
		link.BindInfo();
		Assert.Equal(0, floor.lightmapIndex);

		// The pool went with the old scene: the reloaded scene's first play builds a new one.
		Host.RegisterScene("Reloaded", () => new GameObject("Pool").AddComponent<ParticleMan.ParticlePool>());
		Application.LoadLevel("Reloaded");
		// The A key is pressed again in the new scene, and the assertion finds one playing system
		// in the newly built pool.
		Host.PressKey(KeyCode.A);
		Host.Tick();
		Assert.Single(GameObject.Find("Particle Pool").GetComponentsInChildren<ParticleSystem>(), p => p.isPlaying);
	}

	[Fact]
	public void CamerasFollowTheirTargetsAndTheSequenceDataParses() {
		var player = new GameObject("Player");
		player.tag = "Player";
		var follow = new GameObject("FollowCamera").AddComponent<CCameraFollow>();
		follow.transform.position = new Vector3(0, 3, -5);
		// The player stays at the origin, so the follow camera's starting offset is (0, 3, -5).
		follow._target = player.transform;
		var third = new GameObject("ThirdPerson").AddComponent<ThirdPersonCamera>();
		third.distanceAway = 4f;
		third.distanceUp = 2f;
		third.smooth = 5f;
		var wall = new GameObject("Wall");
		// The wall goes on layer 11 and is coloured red so the later checks can compare its alpha
		// and its restored colour.
		wall.layer = 11;
		wall.AddComponent<BoxCollider>();
		wall.AddComponent<MeshRenderer>().material.color = Color.red;
		var see = follow.gameObject.AddComponent<CameraTransparentController>();
		see.transparentDiffuse = Shader.Find("Transparent/Diffuse");

		Host.Tick();
		player.transform.position = new Vector3(10, 0, 0);
		Host.Run(2f);
		// Each camera is expected within 0.1 of the player's new spot plus its offset: (10,0,0) +
		// (0,3,-5), and for ThirdPerson 2 up and 4 back, giving (10,2,-4).
		Assert.True(Vector3.Distance(follow.transform.position, new Vector3(10, 3, -5)) < 0.1f);
		Assert.True(Vector3.Distance(third.transform.position, new Vector3(10, 2, -4)) < 0.1f);
		Assert.Empty(see.rendersWithin);
		follow.transform.position = wall.transform.position;
		Host.Run(0.1f);
		// Inside the camera's sphere the wall is faded to alpha 0.2.
		Assert.Equal(0.2f, wall.GetComponent<Renderer>().material.color.a, 3);
		// Out of the sphere, the wall takes its own colour back; destroyed inside it, it leaves the list.
		Host.Run(2f);
		Assert.Equal(Color.red, wall.GetComponent<Renderer>().material.color);
		follow.transform.position = wall.transform.position;
		Host.Run(0.1f);
		Object.Destroy(wall);
		Host.Run(0.1f);
		Assert.Empty(see.rendersWithin);

		var lookAt = new[] { new GameObject("A").transform, new GameObject("B").transform };
		// The tables load alike on a device whose locale writes decimals with a comma, and from a file that ends with a newline.
		Host.RegisterResource("Data/animsequencedata", new TextAsset(Resources.Load<TextAsset>("Data/animsequencedata").text + "\n"));
		var culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		// finally restores the thread's culture even if loading throws, so later code parses
		// numbers as before.
		try { CameraSequenceController.getInstance.SetTargetLookAt(player.transform, lookAt); } finally { CultureInfo.CurrentCulture = culture; }
		var jab = CameraSequenceController.getInstance.GetSequenceAnimCamera("Jab");
		Assert.Equal(new[] { 0.2f, 0.5f }, jab.timeInterval);
		Assert.Equal(new[] { 1, 2 }, jab.cameraSequence.ConvertAll(c => c.id));
		// The second sequence entry takes lookAt[1], the second target passed in.
		Assert.Same(lookAt[1], jab.cameraSequence[1].targetLookAt);
		Assert.Equal(new Vector3(1.5f, 1.8f, -2f), jab.cameraSequence[1].targetPosition);
		var rows = new DataLoader(new TextAsset("10,a\n20,b\n"));
		Assert.Equal(1, rows.findIndexCount(2, rows.getDataList));

		var dynamic = Child(player, "Dynamic", false).AddComponent<DynamicCamera>();
		dynamic.gameObject.AddComponent<Camera>();
		dynamic.cOffset = 5f;
		dynamic.detectionMask = 1;
		dynamic.maxDistance = 20f;
		dynamic.gameObject.SetActive(true);
		new GameObject("Obstacle").AddComponent<BoxCollider>().transform.position = dynamic.transform.position + Vector3.forward * 5;
		// Each drag gets a fresh holder, so its yaw starts at 0. Every step sets one touch, ticks
		// a frame and then calls GetInput.
		CameraHolderController Drag(params (TouchPhase, float)[] steps) {
			var holder = new GameObject("Holder").AddComponent<CameraHolderController>();
			foreach (var (phase, x) in steps) {
				Host.SetTouches(new Touch { phase = phase, position = new Vector2(x, 300) });
				Host.Tick();
				holder.GetInput();
			}
			return holder;
		}
		var right = Drag((TouchPhase.Began, 600f), (TouchPhase.Moved, 700f), (TouchPhase.Stationary, 700f));
		// cOffset starts at 5 and is expected to drop to 2 with the obstacle 5 units ahead.
		Assert.Equal(2f, dynamic.cOffset);
		Assert.Equal(6.5f, dynamic.GetComponent<Camera>().farClipPlane, 3);
		// The expected yaw fits each frame after Began turning by the touch's offset from its
		// start divided by 60: 700 - 600 = 100, and the stationary frame still counts 100, giving
		// 2 * 100 / 60.
		Assert.Equal(2 * 100f / 60f, right.transform.eulerAngles.y, 3);
		// A first drag to the left, with no rest yet, keeps turning left.
		var left = Drag((TouchPhase.Began, 600f), (TouchPhase.Moved, 500f), (TouchPhase.Moved, 490f));
		// Offsets of 100 and 110 from 600 turn left by (100 + 110) / 60 degrees. eulerAngles stays
		// in 0 to 360, so that turn reads as 360 minus it.
		Assert.Equal(360f - (100f + 110f) / 60f, left.transform.eulerAngles.y, 3);
	}

	[Fact]
	public void PrototypeAIWalksToItsTargetAndTheRagdollManagerSwitchesBothWays() {
		var target = new GameObject("Target");
		target.transform.position = new Vector3(5, 0, 5);
		var walker = new GameObject("Walker");
		walker.AddComponent<NavMeshAgent>();
		walker.AddComponent<NavAIWalker>()._target = target.transform;
		var fighter = new GameObject("Fighter");
		fighter.AddComponent<Animator>();
		var opponent = new GameObject("Opponent").AddComponent<MA_PlayerController>();
		// Each controller gets the other as _opponent. The opponent 3 units along z gives the
		// distance of 3 checked at the end.
		fighter.AddComponent<MA_PlayerController>()._opponent = opponent;
		opponent._opponent = fighter.GetComponent<MA_PlayerController>();
		opponent.gameObject.AddComponent<Animator>();
		opponent.transform.position = new Vector3(0, 0, 3);

		var cam = new GameObject("Camera").AddComponent<Camera>();
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 1, -5);
		var body = new GameObject("Body");
		body.AddComponent<Animator>();
		body.AddComponent<CapsuleCollider>();
		var ragdoll = body.AddComponent<RagdollManager>();
		var hips = Child(body, "Hips");
		hips.layer = LayerMask.NameToLayer("Ragdoll");
		hips.transform.localPosition = new Vector3(0, 1, 0);
		hips.AddComponent<BoxCollider>();
		var spine = Child(hips, "Spine");
		spine.layer = LayerMask.NameToLayer("RagdollLayer");
		spine.AddComponent<BoxCollider>();
		spine.AddComponent<Rigidbody>();
		var brawler = new GameObject("Brawler");
		brawler.transform.position = new Vector3(20, 0, 0);
		brawler.AddComponent<Animator>();
		var ai = brawler.AddComponent<AIController>();
		ai.target = target.transform;
		ai.cs = new Collider[0];
		new GameObject("Surround").AddComponent<AITest>().target = target.transform;
		var sparrer = new GameObject("Sparrer").AddComponent<Animator>();
		sparrer.transform.position = new Vector3(-10, 0, 10);
		sparrer.gameObject.AddComponent<AITesticles>().target = fighter.transform;
		var spawner = new GameObject("Spawner").AddComponent<AgentSpawner>();
		spawner.agentPrefab = Host.Prefab("Agent");
		spawner.spawnInterval = 1f;
		// Point is the spawner's child 0, so the first spawned agent is expected as child 1, at
		// Point's position.
		Child(spawner.gameObject, "Point").transform.position = new Vector3(-20, 0, 0);
		var boxer = new GameObject("Boxer").AddComponent<Animator>();
		boxer.gameObject.AddComponent<CharScript>();
		var dummy = new GameObject("Dummy").AddComponent<Animator>();
		dummy.gameObject.AddComponent<RagdollScript>();
		var limb = Child<Rigidbody>(dummy.gameObject, "Limb");
		var stairs = new GameObject("Stairs").AddComponent<StairDismount>();
		stairs.scoreTextTemplate = Host.Prefab("Score");
		stairs.scoreTextTemplate.AddComponent<TextMesh>();
		var arm = Child<BoxCollider>(new GameObject("Doll"), "Arm");
		arm.gameObject.AddComponent<RagdollPartScript>().mainScript = stairs;
		var grunt = new GameObject("Grunt");
		grunt.transform.position = new Vector3(7, 8, 9);
		grunt.AddComponent<BoxCollider>();
		grunt.AddComponent<Nothing>();
		var stats = grunt.AddComponent<EnemyParameters>();
		var fps = new GameObject("FPS").AddComponent<FPSDisplay>();
		new GameObject("Coroutines").AddComponent<CoroutineInstance>();
		var text = new GameObject("Link").AddComponent<DynamicText>();
		text.SetText("www.example.com");
		text.transform.position = new Vector3(3, 1, 0);
		text.gameObject.AddComponent<BoxCollider>();
		text.gameObject.AddComponent<ClickableURL>().url = "";
		var source = new GameObject("Source");
		var hand = Child<SphereCollider>(Child<Rigidbody>(source, "Arm").gameObject, "Hand");
		hand.radius = 0.2f;
		hand.gameObject.AddComponent<CharacterJoint>();
		var copied = new GameObject("Copied").AddComponent<CopyRagdollSettings>();
		Child(Child(copied.gameObject, "Arm"), "Hand");
		copied.ragdollToCopy = source.transform;
		copied.ApplyCopy = copied.copyJoint = copied.copyCollider = copied.copyRigid = true;
		var colliders = new GameObject("Colliders").AddComponent<CCopyColliders>();
		Child(colliders.gameObject, "Arm");
		colliders.parent = source.transform;
		colliders.ApplyCopy = true;
		var bare = new GameObject("Bare");
		Child<BoxCollider>(bare, "Box");
		bare.AddComponent<RecursiveDeleteCollider>();
		var ui = new GameObject("UICamera").AddComponent<Camera>();
		ui.tag = "UICamera";
		ui.orthographic = true;
		var pad = new GameObject("Pad");
		foreach (var ring in new[] { "controller_inner", "controller_center", "controller_outer" }) {
			Child<SpriteRenderer>(pad, ring).gameObject.AddComponent<CircleCollider2D>();
		}
		Child(pad, "marker");
		var hero = new GameObject("Hero").AddComponent<Animator>();
		var jp = hero.gameObject.AddComponent<JPlayerController>();
		jp.hitCollision = new Collider[0];
		pad.AddComponent<LeftPadController>().jplayerController = jp;
		new GameObject("Touches").AddComponent<TouchManager>();

		Host.HoldKey(KeyCode.D);
		for (int i = 0; i < 20; i++) {
			// The touch begins at y 200 and then holds 80 pixels up for the rest of the 20 frames,
			// while D is held.
			Host.SetTouches(new Touch { position = new Vector2(200, i == 0 ? 200 : 280), phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved });
			Host.Tick();
		}
		Assert.Equal(1f, hero.GetFloat("speed"));
		Host.Click(cam.WorldToScreenPoint(text.transform.position));
		Host.Run(3.5f);
		// From the brawler at (20,0,0), the target at (5,0,5) lies along (-15,0,5).
		Assert.True(Vector3.Angle(brawler.transform.forward, new Vector3(-15, 0, 5)) < 1f);
		Assert.True(Vector3.Distance(GameObject.Find("Target(Clone)").transform.position, new Vector3(7, 0, 5)) < 0.5f);
		Assert.Equal(1, sparrer.GetInteger("direction"));
		Assert.Equal(new Vector3(-20, 0, 0), spawner.transform.GetChild(1).position);
		Assert.Equal(90f, boxer.transform.eulerAngles.y, 1);
		Assert.True(limb.isKinematic);
		Assert.Equal(11f, stats.health);
		Assert.Contains(grunt.transform.position.ToString(), Host.log);
		Assert.Equal(new[] { "www.example.com" }, Host.openedUrls);
		// Arm hits grunt with a downward relative velocity of 6.6, which is expected to score 700.
		Host.Collide(arm, grunt.GetComponent<Collider>(), new Vector3(0, -6.6f, 0));
		Assert.Equal(700, stairs.score);
		// The copied Hand's joint is connected to the copy's own Arm rigidbody, not to the
		// source's.
		Assert.Same(copied.transform.Find("Arm").GetComponent<Rigidbody>(), copied.transform.Find("Arm/Hand").GetComponent<CharacterJoint>().connectedBody);
		Assert.Equal(0.2f, colliders.transform.Find("Arm/Hand").GetComponent<SphereCollider>().radius);
		Assert.Empty(bare.GetComponentsInChildren<Collider>());
		Assert.Equal("Jollie", MissionDataManager.instance.GetMission(MissionType.CHALLENGE, 0).name);
		Assert.True(Vector3.Distance(walker.transform.position, target.transform.position) < 0.1f);
		Assert.Equal(3f, fighter.GetComponent<Animator>().GetFloat("distance"), 3);
		Assert.False(ragdoll.ragdolled);
		Assert.True(body.GetComponent<Animator>().enabled);

		// Clicking the spine's screen point is expected to switch the body to ragdoll: animator
		// off, the spine's rigidbody free and moving, and the body's own rigidbody kinematic.
		Host.Click(cam.WorldToScreenPoint(spine.transform.position));
		Host.Tick();
		Assert.True(ragdoll.ragdolled);
		Assert.False(body.GetComponent<Animator>().enabled);
		Assert.False(spine.GetComponent<Rigidbody>().isKinematic);
		Assert.NotEqual(Vector3.zero, spine.GetComponent<Rigidbody>().velocity);
		Assert.True(body.GetComponent<Rigidbody>().isKinematic);
		// Setting ragdolled back to false takes effect at once, with no tick, and reverses each of
		// those.
		ragdoll.ragdolled = false;
		Assert.True(body.GetComponent<Animator>().enabled);
		Assert.True(spine.GetComponent<Rigidbody>().isKinematic);
		Assert.False(body.GetComponent<Rigidbody>().isKinematic);

		Host.HoldKey(KeyCode.Space);
		// Two frames with Space held turn Dummy's animator off and make its limb non-kinematic.
		Host.Tick(2);
		Assert.False(limb.isKinematic || dummy.enabled);
		Assert.Equal(1f, boxer.GetFloat("MoveTilt"));
		Assert.Equal("Coroutines", CoroutineInstance.instance.name);
		Host.RegisterScene("Next");
		Application.LoadLevel("Next");
		// FPSDisplay is expected to survive the load, while CoroutineInstance's static instance
		// reads null.
		Assert.True(fps != null && CoroutineInstance.instance == null);
	}

	[Fact]
	public void PrototypeHeroTurnsToAnEnemyInReachWhenItAttacks() {
		var hero = new GameObject("Hero").AddComponent<Animator>();
		var jp = hero.gameObject.AddComponent<JPlayerController>();
		jp.hitCollision = new Collider[0];
		var foe = new GameObject("Foe");
		foe.layer = 8;
		foe.AddComponent<BoxCollider>();
		// The foe at (0.7, 0, 0.7) lies at yaw atan2(0.7, 0.7) = 45 degrees from the hero at the
		// origin.
		foe.transform.position = new Vector3(0.7f, 0f, 0.7f);
		// One tick first so the hero's startup runs before Attack.
		Host.Tick();
		jp.Attack();
		Host.Run(0.5f);
		// DeltaAngle compares across the 0/360 wrap, allowing 3 degrees either way.
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(hero.transform.eulerAngles.y, 45f)) < 3f);
	}

	[Fact]
	public void IKComponentsStartTheirSolversOnTheirObject() {
		var body = new GameObject("Body");
		// One component of each IK type on the same object. Each solver's root is expected to be
		// that object's transform.
		var ik = new IK[] { body.AddComponent<AimIK>(), body.AddComponent<LookAtIK>(), body.AddComponent<LimbIK>(), body.AddComponent<FullBodyBipedIK>() };
		Host.Tick(3);
		foreach (var component in ik) {
			Assert.True(component.GetIKSolver().initiated);
			Assert.Same(body.transform, component.GetIKSolver().root);
		}
	}
}
