/*
 * Drives an Animator-based fighter that repeatedly closes in on a target and punches it. Start
 * seeds a random "direction" and launches ToBattle. That loop pauses, advances until within 1.3
 * units, steers around layer-13 obstacles found by forward raycasts, then waits for isPunching to
 * finish. The shared btoBattle flag ties them together: ToBattle idles while it is true,
 * isPunching clears it only at its very end, and Update sets a look-at position only while it is
 * false. Update also turns the body toward the target every frame.
 */
using UnityEngine;
using System.Collections;

public class AITesticles : MonoBehaviour {

	public Transform target;

	Animator _animator;

	bool btoBattle;

	void Start () {

		_animator = GetComponent<Animator>();
		// Layer 1 starts at full weight; isPunching fades it out during the punch and back in
		// afterwards.
		_animator.SetLayerWeight(1, 1);

		// The integer Random.Range excludes its upper bound, so this picks 1, 2, 3 or 4.
		_animator.SetInteger("direction", Random.Range(1,5));

		StartCoroutine("ToBattle");
	}

	IEnumerator ToBattle(){

		while(true){

			// While a punch round is in progress the loop idles one frame at a time, until
			// isPunching resets the flag.
			if(btoBattle){
				yield return new WaitForEndOfFrame();
				continue;
			}

			btoBattle = true;

			_animator.SetInteger("direction", 0);

			// The float Random.Range includes both ends, so this pause lasts 1 to 3 seconds with
			// "direction" at 0.
			yield return new WaitForSeconds(Random.Range(1.0f, 3.0f));

			btoBattle = true;
			
			_animator.SetInteger("direction", 1);

			while((target.position - transform.position).magnitude > 1.3f){
				
				RaycastHit rc;
				// The ray starts one unit above the pivot, reaches 3.5 units forward and tests
				// only layer 13 (mask 1<<13). A hit on this object's own collider ends obstacle
				// handling.
				while(Physics.Raycast(transform.position+ Vector3.up, transform.forward, out rc, 3.5f, 1<<13)){
					
					if(rc.collider == GetComponent<Collider>()){
						break;
					}
				// Random.value is compared with 0.5, so 2 and 4 are each chosen about half the
				// time.
				_animator.SetInteger("direction", Random.value > 0.5f ? 2: 4);

				// Waits frame by frame until the forward ray is clear, then one more second, and
				// resumes "direction" 1 only if it is still clear.
				while(Physics.Raycast(transform.position+ Vector3.up, transform.forward, out rc, 3.5f, 1<<13)){
					yield return new WaitForEndOfFrame();
				}

					yield return new WaitForSeconds(1);

					if(!Physics.Raycast(transform.position+ Vector3.up, transform.forward, out rc, 3.5f, 1<<13)){
						_animator.SetInteger("direction", 1);
					}
				}
				
				yield return new WaitForEndOfFrame();
			}

			_animator.SetInteger("direction", 0);

			// Yielding on the started coroutine holds this loop until the whole punch sequence,
			// including its final waits, has finished.
			yield return StartCoroutine(isPunching());
			
			

		}
	}

	IEnumerator isPunching(){

		_animator.SetTrigger("punch");
		
		// The trigger takes at least a frame to move the base layer into HeavyPunch, so this polls
		// the state hash until it matches.
		while(_animator.GetCurrentAnimatorStateInfo(0).nameHash != Animator.StringToHash("Base Layer.HeavyPunch")){
			yield return new WaitForEndOfFrame();
		}

		btoBattle = true;
		
		// Layer 1 and look-at weight fall by 10 per second, clamped to 0..1. At 60 fps that is
		// about 0.167 per frame, so they reach 0 in about six frames.
		while(_animator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.HeavyPunch")){
			
			float layerWeight = _animator.GetLayerWeight(1);
			layerWeight -= Time.deltaTime * 10;
			layerWeight = Mathf.Clamp01(layerWeight);

			_animator.SetLookAtWeight(layerWeight);
			_animator.SetLayerWeight(1, layerWeight);
			
			yield return new WaitForEndOfFrame();
		}

		// Once HeavyPunch ends, the weight climbs back at the same rate while the look-at aims one
		// unit above the target.
		while(_animator.GetLayerWeight(1) < 1){
			
			float layerWeight = _animator.GetLayerWeight(1);
			layerWeight += Time.deltaTime * 10;
			layerWeight = Mathf.Clamp01(layerWeight);

			_animator.SetLookAtPosition(target.position + Vector3.up * 1);
			_animator.SetLookAtWeight(layerWeight);
			_animator.SetLayerWeight(1, layerWeight);
			
			yield return new WaitForEndOfFrame();

		}

		// invinsible shield 
		_animator.SetInteger("direction", 3);

		yield return new WaitForSeconds(Random.Range(0.5f, 1.0f));

		// STICK N MOVE!
		_animator.SetInteger("direction", Random.Range(2, 5));

		yield return new WaitForSeconds(Random.Range(0.5f, 1.5f));


		// Clearing the flag lets ToBattle begin its next round.
		btoBattle = false;
		
	}


	void Update () {


		Debug.DrawRay(transform.position, transform.forward);

		float magnitude = (target.position - transform.position).magnitude;



		// Inside 0.7 units, an approach value of 1 is replaced with 0; other direction values are
		// left alone.
		if(magnitude < 0.7f){

			if(_animator.GetInteger("direction") == 1){
				_animator.SetInteger("direction", 0);
			}
		}






		if(magnitude > 0.5f){

			// The target's position is flattened to this object's height, so LookAt turns the body
			// only around the vertical axis.
			Vector3 position = target.position;
			position.y = transform.position.y;
			transform.LookAt(position);

			if(!btoBattle){
				_animator.SetLookAtPosition(target.position + Vector3.up * 1);	
			}

		}



	}
}
