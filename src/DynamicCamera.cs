using UnityEngine;

public class DynamicCamera : MonoBehaviour {

	private Camera _cam;
	private Transform _trans;

	public LayerMask detectionMask;
	public float maxDistance;
	public float cOffset;

	void Awake() {
		_cam = GetComponent<Camera>();
		_trans = transform;
		// The Awake value of 2 replaces whatever is set in the inspector.
		cOffset = 2f;
	}

	void Update() {
		RaycastHit hit;
		var look = _trans.forward;
		// Zeroing y keeps the ray horizontal whatever the camera's pitch.
		look.y = 0.0f;

		float dis = maxDistance;
		if (Physics.Raycast(_trans.position, look, out hit, maxDistance, detectionMask.value)) {
			dis = Vector3.Distance(hit.point, _trans.position) + cOffset;
		}
		// The camera draws up to the first obstacle ahead (and cOffset past it), else up to maxDistance.
		_cam.farClipPlane = dis;
		Debug.DrawRay(_trans.position, look * maxDistance, Color.red);
	}
}
