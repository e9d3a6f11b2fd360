/*
 * Drives a training dummy that walks to a target point, reacts to hits, and can be lifted as a
 * ragdoll. Sensors report hits to StartHitCoroutine, which picks a block, evade or hit coroutine
 * at random. Each reaction sets Animator parameters, notifies the exercise, damage and sound
 * managers, and raises isInvincible, so later hits only show a damage value until it drops. Update
 * starts Move when the dummy is idle and more than a unit from targetPosition, and snaps it to the
 * ground each frame. LiftRagdoll hands the body to a spring joint while the mouse is held, and
 * ReleaseHold runs the get-up sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RootMotion.FinalIK;
using RootMotion.FinalIK.Demos;

public class ExerciseDummyController : MonoBehaviour 
{
	/// <summary>
	/// The first Awake claims the instance; later instances leave it unchanged.
	/// </summary>
	public static ExerciseDummyController instance;

	[System.NonSerialized]public Animator IKAnimator;
	[System.NonSerialized]public FullBodyBipedIK FBBipedIK;

	/// <summary>
	/// Full-path hashes, compared with the nameHash of layer 0's current state.
	/// </summary>
	static int idleState = Animator.StringToHash("Base Layer.Idle");
	static int moveState = Animator.StringToHash("Base Layer.Move");
	static int turnState = Animator.StringToHash("Base Layer.Turn");
	static int staggerState = Animator.StringToHash("Base Layer.Stagger");
	static int fallState = Animator.StringToHash("Base Layer.Fall");
	static int blockState = Animator.StringToHash("Base Layer.Block");
	static int evadeState = Animator.StringToHash("Base Layer.Evade");

	/// <summary>
	/// Set while reacting, moving, turning or ragdolled; while it is true, Update skips walking and
	/// facing, hits only show a damage value of 1, and target changes are refused.
	/// </summary>
	private bool isInvincible;

	/// <summary>
	/// Looked up on first use and then cached, so the manager must exist by the time the dummy
	/// first needs it.
	/// </summary>
	public DamageManager damageManager {
		get {
			return _damageManager ?? (_damageManager = DamageManager.instance);
		}
	}
	private DamageManager _damageManager;

	protected ExerciseManager exerciseManager {
		get {
			return _exerciseManager ?? (_exerciseManager = ExerciseManager.instance);
		}
	}
	private ExerciseManager _exerciseManager;

	protected ExerciseController exerciseController {
		get {
			return _exerciseController ?? (_exerciseController = ExerciseController.instance);
		}
	}
	private ExerciseController _exerciseController;


	private HitReaction hitReaction;
	/// <summary>
	/// Set by StartHitCoroutine or IKReaction before a reaction coroutine starts; the coroutines
	/// read it as their sensor key.
	/// </summary>
	private string currentActiveSensor;
	/// <summary>
	/// Filled from the hit map's keys; a sensor's index here feeds HitSensorIndex and PlayHitSound.
	/// </summary>
	private List<string> sensorList = new List<string>();
	/// <summary>
	/// Starts high so the first hit takes the light-flinch branch. HitCoroutine resets it to 0 and
	/// adds fixedDeltaTime each frame up to 0.5, so a hit within about 15 frames (at 0.02) takes
	/// the stagger/fall branch.
	/// </summary>
	private float tapTimestamp = 9999;

	private float distanceTravelled;
	private float drag = 5;
	private float angularDrag = 5;
	/// <summary>
	/// Seconds of invincibility after a stagger and after a fall.
	/// </summary>
	private float staggerImmunity = 1;
	private float fallImmunity = 3;

	[System.NonSerialized]public Vector3 targetPosition;
	private Vector3 initialPosition;
	private bool isHolding;
	private bool isMouseDown;
	private bool isMoving;

	private FullBodyBipedEffector heldEffector;
	private float effectorWeight;
	private SpringJoint springJoint;

	/// <summary>
	/// Hit points are all 0, so a plain hit reports condition 0. Only the seven sensors in the
	/// evade map earn evade points.
	/// </summary>
	public Dictionary<string, int> sensorToHitPointsMap = new Dictionary<string, int>();
	public Dictionary<string, int> sensorToEvadePointsMap = new Dictionary<string, int>();

	public bool trackMovement;

	GameObject cameraTarget;
	private int[] faceHitSFX = {3, 5};
	private int[] bodyHitSFX = {1, 2, 4, 5};
	private int[] knockbackHitSFX = {6, 7};
	private int[] criticalHitSFX = {8, 9};


	void Awake()
	{
		if(ExerciseDummyController.instance == null)
		{
			ExerciseDummyController.instance = this;
		}

		// The camera follows this child; LockRotation keeps it upright at the same local offset.
		cameraTarget = new GameObject("CameraTarget");
		cameraTarget.transform.parent = this.transform;
		cameraTarget.transform.localPosition = new Vector3(0, 1, 1.75f);
		cameraTarget.AddComponent<LockRotation>();
		Camera.main.GetComponent<CCameraFollow>()._target = cameraTarget.transform;

		IKAnimator = GetComponent<Animator>();
		FBBipedIK = GetComponent<FullBodyBipedIK>();
		hitReaction = transform.root.GetComponent<HitReaction>();
		// targetPosition starts at the current position, so the distance is 0 and Move does not
		// start on the first frame.
		transform.rotation = Quaternion.identity;
		targetPosition = transform.position;
		// initialPosition is the home point used by ReturnToInitialPosition, idle facing and the
		// hit range check.
		initialPosition = exerciseController.spawnPoint.position;


		sensorToHitPointsMap.Add("Head", 0);
		sensorToHitPointsMap.Add("Body", 0);
		sensorToHitPointsMap.Add("Chest", 0);
		sensorToHitPointsMap.Add("Left Shoulder", 0);
		sensorToHitPointsMap.Add("Right Shoulder", 0);
		sensorToHitPointsMap.Add("Left Arm", 0);
		sensorToHitPointsMap.Add("Right Arm", 0);
		sensorToHitPointsMap.Add("Left Thigh", 0);
		sensorToHitPointsMap.Add("Right Thigh", 0);
		sensorToHitPointsMap.Add("Left Leg", 0);
		sensorToHitPointsMap.Add("Right Leg", 0);

		foreach(string key in sensorToHitPointsMap.Keys)
		{
			sensorList.Add(key);
		}
				
		sensorToEvadePointsMap.Add("Head", 6);
		sensorToEvadePointsMap.Add("Chest", 6);
		sensorToEvadePointsMap.Add("Left Arm", 6);
		sensorToEvadePointsMap.Add("Right Arm", 6);
		sensorToEvadePointsMap.Add("Body", 5);
		sensorToEvadePointsMap.Add("Left Shoulder", 5);
		sensorToEvadePointsMap.Add("Right Shoulder", 5);

		previousPosition = transform.position;
	}

	void Update()
	{
		cameraTarget.transform.position = new Vector3(transform.position.x, 1, transform.position.z + 2);

		// isMouseDown tracks the left button; BlockCoroutine keeps the block up while it is held.
		if(Input.GetMouseButtonDown(0))
		{
			isMouseDown = true;
		}

		if(Input.GetMouseButtonUp(0))
		{
			isMouseDown = false;
		}

		if(!isInvincible)
		{
			// isMoving is set as soon as Move starts, so this cannot start a second Move.
			if(IKAnimator.GetCurrentAnimatorStateInfo(0).nameHash == idleState && IKAnimator.GetFloat("distanceFromTarget") > 1 && !isMoving)
			{
				StartCoroutine("Move");
			}
			else
			{
				if(IKAnimator.GetCurrentAnimatorStateInfo(0).nameHash == moveState)
				{
					LookToUpdate(targetPosition);
				}
				else if(IKAnimator.GetCurrentAnimatorStateInfo(0).nameHash == idleState && !isMoving)
				{
					// Yaw from eulerAngles is already 0–360, so this tests for yaw outside
					// 110–250; for example, at 30 degrees the dummy eases toward the point one
					// unit ahead (+Z) of home.
					if(!(ClampAngle(transform.rotation.eulerAngles.y) > 110 && ClampAngle(transform.rotation.eulerAngles.y) < 250))
					{
						LookToUpdate(initialPosition + Vector3.forward);
					}
				}
			}
		}

		// Written after the checks above, so those checks used last frame's distance.
		IKAnimator.SetFloat("distanceFromTarget", Vector3.Distance(transform.position, targetPosition));

		//keep the character grounded
		RaycastHit hit;
		
		// Only layer 11 is hit; the ray starts one unit above the feet, and the position stays
		// unchanged when nothing is hit.
		int layerMask = 1 << 11;

		if (Physics.Raycast(new Ray(transform.position + Vector3.up, Vector3.down), out hit, Mathf.Infinity, layerMask)) 
		{
			transform.position = hit.point;
		}

	}

	public void StartHitCoroutine(string sensorName)
	{
		// Hits are ignored once the dummy is more than 2.5 units behind its home z.
		if(transform.position.z < initialPosition.z - 2.5f)
		{
			return;
		}

		currentActiveSensor = sensorName;

		// Reactions only start when the dummy is not invincible and not falling, staggering,
		// evading, turning or moving.
		if(!isInvincible && IKAnimator.GetCurrentAnimatorStateInfo(0).nameHash != fallState && IKAnimator.GetCurrentAnimatorStateInfo(0).nameHash != staggerState && IKAnimator.GetCurrentAnimatorStateInfo(0).nameHash != evadeState && IKAnimator.GetCurrentAnimatorStateInfo(0).nameHash != turnState && IKAnimator.GetCurrentAnimatorStateInfo(0).nameHash != moveState)
		{
			ResetAnimatorTriggers();
			// When not already blocking, the odds are 10% block, 36% evade (0.9 × 0.4) and 54%
			// hit; when already blocking, it always blocks again.
			if(Random.value < 0.1f)
			{
				// Stopping by name before starting keeps a single copy running and restarts its
				// timing.
				StopCoroutine("BlockCoroutine");
				StartCoroutine("BlockCoroutine");
			}
			else if(!IKAnimator.GetBool("isBlocking"))
			{
				if(Random.value < 0.4f)
				{
					StopCoroutine("EvadeCoroutine");
					StartCoroutine("EvadeCoroutine");
				}
				else
				{
					StopCoroutine("HitCoroutine");
					StartCoroutine("HitCoroutine");
				}
			}
			else
			{
				StopCoroutine("BlockCoroutine");
				StartCoroutine("BlockCoroutine");
			}
		}
		else //dummy is currently invincible just show the damage value
		{
			// Uses the mouse screen x and y with the dummy's z.
			damageManager.ShowExerciseDamage(1, new Vector3(Input.mousePosition.x, Input.mousePosition.y, transform.position.z), Color.white);
		}
	}

	/// <summary>
	/// Gives a light flinch on a random sensor and shows 1 damage; it does nothing while blocking.
	/// </summary>
	public void IKReaction()
	{
		if(IKAnimator.GetBool("isBlocking"))
		{
			return;
		}

		currentActiveSensor = GetRandomSensorName();
		hitReaction.weight = 0.3f;
		IKAnimator.SetInteger("HitSensorIndex", sensorList.IndexOf(currentActiveSensor));
		hitReaction.Flinch(currentActiveSensor);
		damageManager.ShowExerciseDamage(1, exerciseController.contactPoint, Color.white);
	}

	IEnumerator HitCoroutine()
	{
		int sensorIndex = sensorList.IndexOf(currentActiveSensor);
		IKAnimator.SetInteger("HitSensorIndex", sensorIndex);
		exerciseManager.CheckExerciseConditions(sensorToHitPointsMap[currentActiveSensor]);
		ExerciseSoundManager.instance.PlayHitSound(sensorList.IndexOf(currentActiveSensor), transform.position);

		if(Random.value < 0.3f)
		{
			ExerciseSoundManager.instance.PlayGruntSound(transform.position);
		}

		if(tapTimestamp > 0.3f)
		{
			tapTimestamp = 0;
			ResetAnimatorTriggers();
			hitReaction.Flinch(currentActiveSensor);
			damageManager.ShowExerciseDamage(10, exerciseController.contactPoint, Color.white);
			exerciseManager.DropCash("Bill1", exerciseController.contactPoint);

		}
		else if(!IKAnimator.GetBool("isBlocking"))
		{
			hitReaction.weight = 0.3f;

			isInvincible = true;
			// The Rotation parameter is -1 for yaw strictly between 90 and 270, otherwise 1.
			if(ClampAngle(transform.rotation.eulerAngles.y) > 90 && ClampAngle(transform.rotation.eulerAngles.y) < 270)
			{
				IKAnimator.SetInteger("Rotation", -1);
			}
			else
			{
				IKAnimator.SetInteger("Rotation", 1);
			}

			yield return new WaitForEndOfFrame();
			hitReaction.Flinch(currentActiveSensor);

			// Heavy branch: a 70% chance to stagger (invincible for 1 s) and 30% to fall (3 s),
			// which reports conditions 1 and 2 and drops two Bill3.
			if(Random.value > 0.3f)
			{
				IKAnimator.SetFloat("staggerVar", Random.value);
				IKAnimator.SetTrigger("Stagger");
				exerciseManager.CheckExerciseConditions(1);
				damageManager.ShowExerciseDamage(50, exerciseController.contactPoint, Color.white, false, true);
				exerciseManager.DropCash("Bill2", exerciseController.contactPoint);
				ExerciseSoundManager.instance.PlayKnockbackSound(transform.position);

				yield return new WaitForSeconds(staggerImmunity);
				isInvincible = false;
			}
			else
			{
				IKAnimator.SetTrigger("Fall");
				exerciseManager.CheckExerciseConditions(1);
				exerciseManager.CheckExerciseConditions(2);

				damageManager.ShowExerciseDamage(300, exerciseController.contactPoint, Color.yellow, true, true);
				for(int i = 0; i < 2; i++)
				{
					exerciseManager.DropCash("Bill3", exerciseController.contactPoint);
				}
				ExerciseSoundManager.instance.PlayCriticalHitSound(transform.position);

				yield return new WaitForSeconds(fallImmunity);
				isInvincible = false;
			}
		}

		// Counts frames, not seconds; a new hit stops this loop through StopCoroutine and leaves
		// the count where it was.
		while(tapTimestamp < 0.5f)
		{
			tapTimestamp += Time.fixedDeltaTime;
			yield return new WaitForEndOfFrame();
		}
	}

	IEnumerator BlockCoroutine()
	{
		// blockHeight is fixed at 0, and the lower flinch weight of 0.05 makes blocked hits barely
		// move the body.
		IKAnimator.SetBool("isBlocking", true);
		IKAnimator.SetFloat("blockHeight", 0);
		hitReaction.weight = 0.05f;

		IKAnimator.SetInteger("HitSensorIndex", sensorList.IndexOf(currentActiveSensor));
		hitReaction.Flinch(currentActiveSensor);
		exerciseManager.CheckExerciseConditions(3);
		damageManager.ShowExerciseDamage(1, exerciseController.contactPoint, Color.white);
		ExerciseSoundManager.instance.PlayBlockSound(transform.position);



		// The integer Range excludes its maximum, so the block holds for 1 or 2 seconds and then
		// lasts until the mouse is released.
		yield return new WaitForSeconds(Random.Range(1, 3));

		while(isMouseDown)
		{
			yield return new WaitForEndOfFrame();
		}

		IKAnimator.SetBool("isBlocking", false);
		hitReaction.weight = 0.3f;
	}

	IEnumerator EvadeCoroutine()
	{
		isInvincible = true;

		IKAnimator.SetInteger("HitSensorIndex", sensorList.IndexOf(currentActiveSensor));
		// Sensors without an evade entry report only condition 4.
		if(sensorToEvadePointsMap.ContainsKey(currentActiveSensor))
		{
			exerciseManager.CheckExerciseConditions(sensorToEvadePointsMap[currentActiveSensor]);
		}
		exerciseManager.CheckExerciseConditions(4);
		IKAnimator.SetTrigger("Evade");
		ExerciseSoundManager.instance.PlayEvadeSound(transform.position);
		damageManager.ShowExerciseDamage(0, exerciseController.contactPoint, Color.white);

		// Stays invincible until the animator is back in Idle, plus one more second.
		while(IKAnimator.GetCurrentAnimatorStateInfo(0).nameHash != idleState)
		{
			yield return new WaitForEndOfFrame();
		}
	
		yield return new WaitForSeconds(1);
		isInvincible = false;
	}
		
	IEnumerator Move()
	{
		StopCoroutine("FaceCamera");
		isMoving = true;
		isInvincible = true;
		// The Rigidbody is non-kinematic only while walking and kinematic again on arrival.
		GetComponent<Rigidbody>().isKinematic = false;

		ResetAnimatorTriggers();

		// Turns a step a frame until it faces the target on the ground plane, as LookAt turns it.
		// Each pass slerps by fixedDeltaTime*20 (0.4 at 0.02) to within 5 degrees.
		while(Vector3.Angle(transform.forward, Vector3.Scale(targetPosition - transform.position, new Vector3(1, 0, 1))) > 5)
		{
			LookToUpdate(targetPosition);
			yield return new WaitForEndOfFrame();
		}

		IKAnimator.SetTrigger("Move");
		// Update refreshes this distance each frame; the loop ends once it is 1 or less.
		while(IKAnimator.GetFloat("distanceFromTarget") > 1)
		{
			// Re-fires Move whenever the animator leaves the Move state before arrival.
			if(IKAnimator.GetCurrentAnimatorStateInfo(0).nameHash != moveState)
			{
				IKAnimator.SetTrigger("Move");
			}

			LookToUpdate(targetPosition);
			yield return new WaitForEndOfFrame();
		}

		IKAnimator.ResetTrigger("Move");
		// The next Update tests the distance before it rewrites it, so 0.9 keeps that test from
		// restarting Move.
		IKAnimator.SetFloat("distanceFromTarget", 0.9f);
		isMoving = false;
		isInvincible = false;
		GetComponent<Rigidbody>().isKinematic = true;
	}

	IEnumerator FaceCamera()
	{
		StopCoroutine("Move");
		isMoving = true;
		isInvincible = true;
		ResetAnimatorTriggers();

		Vector3 target = new Vector3(transform.position.x, transform.position.y, transform.position.z + 2);

		// The sign of the camera's local x tells the animator which side to turn toward.
		IKAnimator.SetFloat("turnDirection", transform.InverseTransformPoint(Camera.main.transform.position).x);
		IKAnimator.SetFloat("turnAngle", Vector3.Angle(transform.forward, target - transform.position));
		IKAnimator.SetTrigger("Turn");
	
		float timestamp = 0;
		// A 0.3 window counted as fixedDeltaTime per frame, about 15 frames at the 0.02 default.
		while(timestamp < 0.3f)
		{
			timestamp += Time.fixedDeltaTime;
			yield return new WaitForEndOfFrame();
		}

		isMoving = false;
		isInvincible = false;

	}

	protected void PlayFootStep()
	{
		ExerciseSoundManager.instance.PlayWalkSound(transform.position);
	}

	public void LookAt(Transform trans)
	{
		LookAt(trans.position);
	}
	
	public void LookAt(Vector3 pos)
	{
		// Flattening the height limits LookAt to yaw.
		pos.y = transform.position.y;
		transform.LookAt(pos);
	}
	
	protected void LookToUpdate(Transform trans)
	{
		LookToUpdate(trans.position);
	}
	
	protected void LookToUpdate(Vector3 pos)
	{
		// Takes LookAt's full result as the goal, restores the start rotation, then applies only a
		// slerp step.
		Quaternion firstRot = transform.rotation;
		LookAt(pos);
		Quaternion lookRot = transform.rotation;
		
		transform.rotation = firstRot;
		transform.rotation = Quaternion.Slerp(firstRot, lookRot, Time.fixedDeltaTime * 20);
	}

	/// <summary>
	/// Folds only values beyond ±360 by one turn: 370 becomes 10, and 200 is unchanged.
	/// </summary>
	private float ClampAngle(float angle)
	{
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return angle;
	}

	public void ReleaseHold()
	{
		ResetAnimatorTriggers();
		StartCoroutine("GetUpCoroutine");
	}

	IEnumerator DecreaseEffectorWeightCoroutine()
	{
		// Drops by fixedDeltaTime × 5 per frame (0.1 at 0.02), so a weight of 1 fades in about 10
		// frames; the last step can end below zero.
		while(effectorWeight > 0)
		{
			effectorWeight -= Time.fixedDeltaTime * 5;
			FBBipedIK.solver.IKPositionWeight = effectorWeight;
			FBBipedIK.solver.GetEffector(heldEffector).positionWeight = effectorWeight;
			yield return new WaitForEndOfFrame();
		}
		heldEffector = FullBodyBipedEffector.Body;
	}

	public void LiftRagdoll(float distance)
	{
		// Ignored while blocking; otherwise IK is switched off so the ragdoll can take over.
		if(!IKAnimator.GetBool("isBlocking"))
		{
			FBBipedIK.enabled = false;
			GetComponent<RagdollHelper>().ragdolled = true;
			StartCoroutine(DragObject(distance));
		}
	}

	IEnumerator DragObject(float distance)
	{
		isInvincible = true;
		SpringJoint springJoint = exerciseController.GetSpringJoint();

		// The connected body's drag settings are saved, raised to 5 while dragging, and restored
		// on release if it is still attached.
		float oldDrag = springJoint.connectedBody.drag;
		float oldAngularDrag = springJoint.connectedBody.angularDrag;
		springJoint.connectedBody.drag = drag;
		springJoint.connectedBody.angularDrag = angularDrag;

		while(Input.GetMouseButton(0))
		{
			var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			// The joint follows the point at a fixed distance along the mouse ray.
			springJoint.transform.position = ray.GetPoint(distance);
			yield return new WaitForEndOfFrame();
		}

		if(springJoint.connectedBody)
		{
			springJoint.connectedBody.drag = oldDrag;
			springJoint.connectedBody.angularDrag = oldAngularDrag;
			springJoint.connectedBody = null;
		}
	}

	/// <summary>
	/// Rewards the lift, waits 1 s, leaves the ragdoll, plays a get-up and ends invincibility 2 s
	/// later.
	/// </summary>
	IEnumerator GetUpCoroutine()
	{
		damageManager.ShowExerciseDamage(100, transform.position, Color.white, false, true);
		exerciseManager.DropCash("Bill3", exerciseController.contactPoint);
		exerciseManager.CheckExerciseConditions(7);
		yield return new WaitForSeconds(1);
		GetComponent<RagdollHelper>().ragdolled = false;
		// Full-body IK, off since LiftRagdoll, drives the flinches and effectors again.
		FBBipedIK.enabled = true;

		// A hips forward pointing upward means the body lies on its back.
		if(IKAnimator.GetBoneTransform(HumanBodyBones.Hips).forward.y > 0)
		{
			IKAnimator.SetTrigger("GetUpBack");
		}
		else
		{
			IKAnimator.SetTrigger("GetUpFront");
		}
		yield return new WaitForSeconds(2);
		isInvincible = false;
	}

	/// <summary>
	/// Clears queued triggers so an older one cannot fire in the next state.
	/// </summary>
	private void ResetAnimatorTriggers()
	{
		IKAnimator.ResetTrigger("React");	
		IKAnimator.ResetTrigger("Stagger");	
		IKAnimator.ResetTrigger("Fall");	
		IKAnimator.ResetTrigger("Move");	
		IKAnimator.ResetTrigger("Turn");
	}

	public void ChangeTargetPosition(Vector3 targetPos)
	{
		// Ignored unless idle, not moving and not invincible.
		if(IKAnimator.GetCurrentAnimatorStateInfo(0).nameHash == idleState && !isMoving && !isInvincible)
		{
			targetPosition = targetPos;
		}
	}

	public void ResetDistanceTravelled()
	{
		distanceTravelled = 0;
	}

	public void ReturnToInitialPosition()
	{
		if(IKAnimator.GetCurrentAnimatorStateInfo(0).nameHash == idleState && !isMoving && !isInvincible)
		{
			targetPosition = initialPosition;
		}
	}

	public string GetRandomSensorName()
	{
		return sensorList[Random.Range(0, sensorList.Count)];
	}

	private Vector3 previousPosition;

}
