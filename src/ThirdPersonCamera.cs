/*
 * Each frame, in edit mode too, eases the camera toward a point distanceUp above and distanceAway
 * behind the Player-tagged object, then aims it at that object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ThirdPersonCamera : MonoBehaviour {

	public float distanceAway;
	public float distanceUp;
	public float smooth;

	public Vector3 offsetPositon = Vector3.zero;
	public Vector3 offsetLookAt = Vector3.zero;

	GameObject hovercraft;
	Vector3 targetPosition;
	Transform follow;

	// Use this for initialization
	void Start () {

		follow = GameObject.FindWithTag("Player").transform;
	}
	
	// Update is called once per frame
	void Update () {

		targetPosition = follow.position + Vector3.up * distanceUp - follow.forward*distanceAway;

		// Covers deltaTime × smooth of the remaining gap per frame, e.g. 0.02 × 5 moves it 10% of
		// the way.
		transform.position = Vector3.Lerp(transform.position,targetPosition+offsetPositon,Time.deltaTime*smooth);

		transform.LookAt(follow.position+offsetLookAt);

	}
}
