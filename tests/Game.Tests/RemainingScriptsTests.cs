using RootMotion.FinalIK;
using UnityEngine;
using Xunit;

// The small scripts of issue 15, a group a test: each runs on a built object for some frames.
public class RemainingScriptsTests : GameTest {

	[Fact]
	public void EffectsChangeWhatTheyClaimTo() {
		var root = new GameObject("UI");
		var glowSprite = Child<UI2DSprite>(root, "Glow");
		glowSprite.width = 100;
		var glow = Child(root, "GlowAnimation", false).AddComponent<GlowAnimation>();
		glow.sprite = glowSprite;
		glow.gameObject.SetActive(true);
		var button = Child<ButtonScalingEffect>(root, "Button");
		var buttonGlow = Child<ButtonGlowEffect>(root, "ButtonGlow");
		buttonGlow.glowSprite = Child<UI2DSprite>(buttonGlow.gameObject, "Sprite");
		buttonGlow.glowSprite.alpha = 0f;
		var blinkSprite = Child<UI2DSprite>(root, "Tap");
		Child<BlinkLabel>(root, "Blink").sprite = blinkSprite;
		var timed = Child<MeshRenderer>(root, "Timed").gameObject.AddComponent<Timed>();
		var spinner = Child<MK_RotateObject>(root, "Spinner");
		spinner.speed = 2f;
		var score = Child<TextMesh>(root, "Score").gameObject.AddComponent<ScoreTextScript>();
		var toggle = Child<ToggleChild>(root, "Toggle");
		toggle.item = Child(root, "Item", false);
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
		Host.Run(0.3f);
		Assert.InRange(glowSprite.width, 101, 163);
		Assert.True(blinkSprite.alpha < 1f);
		Host.Run(0.5f);
		Assert.True(button.transform.localScale.x > 1f);
		Assert.True(buttonGlow.glowSprite.alpha > 0f);
		Assert.True(timed.m_fTime > 0f);
		Assert.Equal(timed.m_fTime, timed.GetComponent<Renderer>().material.GetFloat("_Amount"), 3);
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(0f, spinner.transform.eulerAngles.y)) > 1f);
		bool glitchSeen = false;
		for (int i = 0; i < 120 && !glitchSeen; i++) { Host.Tick(); glitchSeen = skin.material.shader != original; }
		Assert.True(glitchSeen);
		Assert.Equal(new[] { "Front", "7" }, new[] { sorted.sortingLayerName, sorted.sortingOrder.ToString() });
		Assert.Equal(90f, aura.transform.eulerAngles.y, 3);
		toggle.SendMessage("OnClick");
		Assert.True(toggle.item.activeSelf);
		Assert.False(toggle.otherItems[0].activeSelf);
		Host.Run(0.3f);
		Assert.True(score == null);
	}

	[Fact]
	public void CamerasFollowTheirTargetsAndTheSequenceDataParses() {
		var player = new GameObject("Player");
		player.tag = "Player";
		var follow = new GameObject("FollowCamera").AddComponent<CCameraFollow>();
		follow.transform.position = new Vector3(0, 3, -5);
		follow._target = player.transform;
		var third = new GameObject("ThirdPerson").AddComponent<ThirdPersonCamera>();
		third.distanceAway = 4f;
		third.distanceUp = 2f;
		third.smooth = 5f;
		var wall = new GameObject("Wall");
		wall.layer = 11;
		wall.AddComponent<BoxCollider>();
		wall.AddComponent<MeshRenderer>();
		var see = follow.gameObject.AddComponent<CameraTransparentController>();
		see.transparentDiffuse = Shader.Find("Transparent/Diffuse");

		Host.Tick();
		player.transform.position = new Vector3(10, 0, 0);
		Host.Run(2f);
		Assert.True(Vector3.Distance(follow.transform.position, new Vector3(10, 3, -5)) < 0.1f);
		Assert.True(Vector3.Distance(third.transform.position, new Vector3(10, 2, -4)) < 0.1f);
		Assert.Empty(see.rendersWithin);
		follow.transform.position = wall.transform.position;
		Host.Run(0.1f);
		Assert.Equal(0.2f, wall.GetComponent<Renderer>().material.color.a, 3);

		var lookAt = new[] { new GameObject("A").transform, new GameObject("B").transform };
		CameraSequenceController.getInstance.SetTargetLookAt(player.transform, lookAt);
		var jab = CameraSequenceController.getInstance.GetSequenceAnimCamera("Jab");
		Assert.Equal(new[] { 0.2f, 0.5f }, jab.timeInterval);
		Assert.Equal(new[] { 1, 2 }, jab.cameraSequence.ConvertAll(c => c.id));
		Assert.Same(lookAt[1], jab.cameraSequence[1].targetLookAt);
		Assert.Equal(new Vector3(1.5f, 1.8f, -2f), jab.cameraSequence[1].targetPosition);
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

		Host.Run(3f);
		Assert.True(Vector3.Distance(walker.transform.position, target.transform.position) < 0.1f);
		Assert.Equal(3f, fighter.GetComponent<Animator>().GetFloat("distance"), 3);
		Assert.False(ragdoll.ragdolled);
		Assert.True(body.GetComponent<Animator>().enabled);

		Host.Click(cam.WorldToScreenPoint(hips.transform.position));
		Host.Tick();
		Assert.True(ragdoll.ragdolled);
		Assert.False(body.GetComponent<Animator>().enabled);
		Assert.False(spine.GetComponent<Rigidbody>().isKinematic);
		Assert.True(body.GetComponent<Rigidbody>().isKinematic);
		ragdoll.ragdolled = false;
		Assert.True(body.GetComponent<Animator>().enabled);
		Assert.True(spine.GetComponent<Rigidbody>().isKinematic);
		Assert.False(body.GetComponent<Rigidbody>().isKinematic);
	}

	[Fact]
	public void IKComponentsStartTheirSolversOnTheirObject() {
		var body = new GameObject("Body");
		var ik = new IK[] { body.AddComponent<AimIK>(), body.AddComponent<LookAtIK>(), body.AddComponent<LimbIK>(), body.AddComponent<FullBodyBipedIK>() };
		Host.Tick(3);
		foreach (var component in ik) {
			Assert.True(component.GetIKSolver().initiated);
			Assert.Same(body.transform, component.GetIKSolver().root);
		}
	}
}
