/*
 * Keeps its object upright, one unit up and 1.75 forward along world axes from its parent, and
 * gives it a kinematic Rigidbody at Start.
 */
using UnityEngine;

public class LockRotation : MonoBehaviour 
{

	Transform player;

	void Start () 
	{
		transform.gameObject.AddComponent<Rigidbody>();
		transform.gameObject.GetComponent<Rigidbody>().isKinematic = true;
		player = transform.parent;
	}
	
	void Update () 
	{
		transform.rotation = Quaternion.identity;	
		transform.position = player.position + new Vector3(0, 1, 1.75f);
	}
}
