using UnityEngine;
using System.Collections;

public class JPlayerController : MonoBehaviour {

	private Animator _animator;

	//	animator string to hash we can query for attack states
	static int ATTACK3 = Animator.StringToHash("Base Layer.Melee_Unarmed_Light_A3");
	static int ATTACK2 = Animator.StringToHash("Base Layer.Melee_Unarmed_Light_A2");
	static int ATTACK1 = Animator.StringToHash("Base Layer.Melee_Unarmed_Light_A1");

	//	some cached "move speed", that is for move control
	private float currentSpeedLimit;
	private float moveSpeed;
	//	we need to cache the target world rotation if an ai target is close enough
	public float targetRadius = 1;
	private Quaternion targetRot = Quaternion.identity;
	private Quaternion currentRot = Quaternion.identity;

	//	our hit collider, active only on attacks
	public Collider[] 	hitCollision;
	float hitTimeStamp = 0;

	// Use this for initialization
	void Start () 
	{
		_animator = GetComponent <Animator>();
	}

	void ActiveColliders(bool v)
	{
		for( int x = 0 ;x<hitCollision.Length;x++)
			hitCollision[x].enabled = v;
	}

	/// <summary>
	/// The colliders are on only between 13% and 60% of the three light attack clips. In every
	/// other state and moment they are turned off each physics step.
	/// </summary>
	void FixedUpdate()
	{
		//	just to ensure that the colliders are active at given clips only
		//	and just to save the animator calls, we do it once in the fixed update cycle.
		if((_animator.GetCurrentAnimatorStateInfo(0).nameHash == ATTACK1 ||
		   _animator.GetCurrentAnimatorStateInfo(0).nameHash == ATTACK2 ||
			_animator.GetCurrentAnimatorStateInfo(0).nameHash == ATTACK3) && 
		   _animator.GetCurrentAnimatorStateInfo(0).normalizedTime> 0.13f 
		   &&_animator.GetCurrentAnimatorStateInfo(0).normalizedTime< 0.6f)
			ActiveColliders(true);
		else
			ActiveColliders(false);
	}

	//	colliders we are active on to determine if we've been hit by an enemy
	void OnTriggerEnter( Collider c) {
		if (!c.CompareTag("HITTER"))
			return;
	    // Hits are accepted at most once per 0.35 s.
	    if (hitTimeStamp + 0.35f > Time.time)  
        	return;
	    hitTimeStamp = Time.time;
		_animator.ResetTrigger("hit");
		_animator.SetTrigger("hit");
	}

	public void Attack()
	{
		// No attack is queued during the third clip, so it ends the chain.
		if(_animator.GetCurrentAnimatorStateInfo(0).nameHash == ATTACK3)
			return;
		//	if our attack range has a target, rotate a little despite the facing direction while attacking
		Collider[] cs = Physics.OverlapSphere(transform.position, targetRadius, 1 << 8);
		// Only the first layer-8 collider within targetRadius is faced, because the loop breaks
		// after one.
		for(int x = 0;x< cs.Length; x++)
		{
			Vector3 tr = cs[x].transform.position;
			currentRot = transform.rotation;
		//	rotate towards the target
			tr.y =transform.position.y ;
			// LookAt only measures the wanted facing. The old rotation is restored next so the
			// coroutine turns gradually.
			transform.LookAt(tr);
			targetRot = transform.rotation;
			transform.rotation = currentRot;
			// Restarting by name keeps repeated attacks from stacking turn coroutines.
			StopCoroutine("interpolateRotate");
			StartCoroutine("interpolateRotate");
			break;
		}

		_animator.SetTrigger("attack");
	}

	IEnumerator interpolateRotate()
	{
		// Turning lasts about 0.3 s of frame time.
		float counter = 0.3f;
		while(counter >0 )
		{
			counter -= Time.deltaTime;
			// Each frame closes deltaTime*10 of the remaining turn, e.g. about 0.17 at 60 fps.
			transform.rotation  = Quaternion.Lerp(transform.rotation, targetRot, Time.deltaTime*10);
			yield return new WaitForEndOfFrame();	
		}
	}

	//	this  is an additional control, it provides an additional 
	//	rotation towards the facing direction based on input status
	public void SlowMovement(float fwd, float direction)
	{
		// Positive fwd eases moveSpeed down within 0..1. Otherwise it eases up within -1..0. Both
		// change at 10 per second.
		if(fwd > 0)
		{
			moveSpeed -= Time.deltaTime*10;
			moveSpeed = Mathf.Clamp(moveSpeed, 0, 1);
		}
		else
		{
			moveSpeed += Time.deltaTime*10;
			moveSpeed = Mathf.Clamp(moveSpeed, -1, 0);
		}
			// Turns 100 degrees per second per unit of direction.
			transform.Rotate(new Vector3(0, direction*(Time.deltaTime*100), 0)); 
			_animator.SetFloat("speed", moveSpeed);
		
	}
	
	//	our movement control which depends on the given spee,
	//	facing direction, additional status speeds > 1
	public void Move(float speed, float speedLimit = 1, float direction = 0) 
	{
		// A lowered limit lets the cap ease down at 2 per second, e.g. 2 to 1 in 0.5 s. A raised
		// limit applies at once.
		if(currentSpeedLimit > speedLimit)
		{
			currentSpeedLimit -= Time.deltaTime*2;
		}
		if(currentSpeedLimit < speedLimit)
			currentSpeedLimit = speedLimit;
		moveSpeed += speed;
		// A positive limit forbids reverse. A zero or negative limit allows down to -1.
		if(speedLimit >0)
			moveSpeed = Mathf.Clamp(moveSpeed, 0, currentSpeedLimit );
		else
			moveSpeed = Mathf.Clamp(moveSpeed, -1, currentSpeedLimit );

			transform.Rotate(new Vector3(0, direction*(Time.deltaTime*100), 0)); 
			_animator.SetFloat("speed", moveSpeed);
	}
}
