using UnityEngine;

public class MK_RotateObject : MonoBehaviour {

	public float speed;

	// Update is called once per frame
	void Update () {
		// speed is degrees per frame, so the spin rate follows the frame rate.
		transform.Rotate (new Vector3 (0, speed, 0));
	}
}
