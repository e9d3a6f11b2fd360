using UnityEngine;

public class Nothing : MonoBehaviour {

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Runs every frame and needs a Collider on this object.
		Debug.Log(GetComponent<Collider>().transform.position);
	}
}
