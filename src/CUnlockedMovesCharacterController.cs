/*
 * Replays one attack animation in an endless loop, slowed while it plays and followed by a pause.
 * The overridden lifecycle and nav-mesh methods do nothing, so SetUnlockedAnimation is what drives
 * this controller.
 */
using UnityEngine;
using System.Collections;

public class CUnlockedMovesCharacterController : CBaseCharacterController {

	public CUnlockedMovesCharacterController(){}

	protected override void Awake(){}
	protected override void Start(){}
	
	protected override void InitializeNavMesh(){}
	
	protected override void Update(){}

	public override void SetUnlockedAnimation(AttackData ad) {
		// Stopping the named coroutine first means a second call replaces the running loop with
		// the new AttackData instead of running two loops on one animator.
		StopCoroutine("SetUnlockedAnimationCoroutine");
		StartCoroutine("SetUnlockedAnimationCoroutine", ad);
	}

	/// <summary>
	/// Each pass triggers the attack, waits for the animator to enter its state hash, then waits
	/// 0.5 s and resets the combo indices. It then waits for the state to end, restores normal
	/// speed and pauses 2.5 s before repeating.
	/// </summary>
	protected IEnumerator SetUnlockedAnimationCoroutine(AttackData ad) {
		while(true){
			int hash = SetAttackIndex(ad);
			animator.speed = 0.75f;
			while(currentAnimatorStateInfoNameHash != hash) {
				yield return new WaitForEndOfFrame();
			}
			for(float t = 0f; t< 0.5f; t+= Time.deltaTime) {
				yield return new WaitForEndOfFrame();
			}
			
			idleRatio = Random.value;
			idleFinalIndex = finalIndex = idleJabIndex = jabIndex = -1;
			
			while(currentAnimatorStateInfoNameHash == hash) {
				yield return new WaitForEndOfFrame();
			}
			animator.speed = 1f;
			for(float t = 0f; t< 2.5f; t+= Time.deltaTime) {
				yield return new WaitForEndOfFrame();
			}

		}	
	}


	


	




}
