/*
 * Runs an enemy that, on each physics step, turns smoothly toward target, walks forward when it is
 * more than 7 units away, and starts an attack at random. willAttack is the shared lock: the walk,
 * an attack or a hit sets or clears it, and no new walk or attack begins while it is set. The cs
 * colliders are switched on only during an attack.
 */
using UnityEngine;
using System.Collections;

public class AIController : MonoBehaviour {

	private Animator selfAnimator;

	//	animator string to hash we can query for attack states
	static int ATTACK_ENEMY = Animator.StringToHash("Base Layer.Melee_Unarmed_Heavy_A1");

	//	some util vars
	int 				baseIdle;
	public Transform 	target;
	public Collider[] 	cs;
	bool				willAttack = false;
	float				hitTimeStamp = 0;

	void Start () 
	{
		baseIdle = 0;
		selfAnimator = GetComponent <Animator>();
		selfAnimator.SetInteger("idle", baseIdle);
	}

	IEnumerator Attack(float f)
	{
		yield return new WaitForSeconds(f);
		selfAnimator.SetTrigger("attack");
		for( int x =0;x<cs.Length;x++)
			cs[x].enabled = true;
		yield return new WaitForSeconds(0.5f);
		// Waits until the attack state has played past 80 percent before the colliders are
		// switched off again.
		while(true)
		{
			if(selfAnimator.GetCurrentAnimatorStateInfo(0).nameHash == ATTACK_ENEMY)
			if(selfAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime>0.8)
				break;
			yield return new WaitForEndOfFrame();
		}
		for( int x =0;x<cs.Length;x++)
			cs[x].enabled = false;
		willAttack = false;
	}

	IEnumerator walkToward()
	{
		for( int x =0;x<cs.Length;x++)
			cs[x].enabled = false;
		willAttack = true;
		selfAnimator.SetBool("forward", true);
		yield return new WaitForSeconds(0.5f);
		selfAnimator.SetBool("forward", false);
		// The walk keeps the lock for a further 1 to 3 seconds, so the enemy pauses between steps.
		yield return new WaitForSeconds(Random.Range(1f, 3f));
		willAttack = false;
	}
	
	void FixedUpdate () 
	{
		 float dist = (target.position - transform.position).magnitude;
		if(!willAttack && dist > 7)
		{
			StopCoroutine("walkToward");
			StartCoroutine("walkToward");

		}
		// Random.value is below 0.01 on about one step in a hundred, so with a 0.02 s step an
		// attack starts about every 2 seconds.
		if (!willAttack && Random.value < 0.01)
		{
			willAttack = true;
			StartCoroutine(Attack(Random.Range(1f,2f)));
		}
		Quaternion currentRot = transform.rotation;
		Vector3 tr = target.position;
	 	// Flattening the height keeps the turn around the vertical axis only.
	 	tr.y =transform.position.y ;
		transform.LookAt(tr);
		Quaternion targetRot = transform.rotation;
		// A factor of 0.02*10 closes a fifth of the remaining angle on each step.
		transform.rotation  = Quaternion.Lerp(currentRot, targetRot, Time.fixedDeltaTime*10);	
	}

	void OnTriggerEnter( Collider c) {
		if (!c.CompareTag("HITTER"))
			return;
	    // Hits that come less than 0.5 s after the last accepted hit are ignored.
	    if (hitTimeStamp + 0.5f > Time.time)  
        	return;
	    hitTimeStamp = Time.time;   
		selfAnimator.SetTrigger("hit");
		// A hit ends the walk, so the walk cannot clear the flag of an attack that starts next.
		StopCoroutine("walkToward");
		selfAnimator.SetBool("forward", false);
		for( int x =0;x<cs.Length;x++)
			cs[x].enabled = false;
		willAttack = false;
	}

}
