/*
 * The rig eases toward its target plus a fixed offset every LateUpdate, taking that offset from
 * the first frame that has a target unless SetDifference supplied one earlier. Rotation and pivot
 * moves run as coroutines started by name, so each new request cancels the one of its kind still
 * running. A shake jitters the camera around _targetCameraPosition, the pivot's destination, and
 * ends by leaving the camera there.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The camera rig ("Car Camera Rig"): it keeps difference away from its target, turns and moves
/// its camera pivot over time on request, and shakes the camera on heavy hits.
/// </summary>
public class FixCameraFollow : MonoBehaviour
{
	public static FixCameraFollow instance;

	public Transform target;
	public float followSpeed = 8f;

	private Vector3 _difference;
	public Vector3 difference{get{return _difference;}}
	private bool _hasDifference;

	private Transform _cameraTransform;
	public Transform cameraTransform
	{
		get
		{
			if(_cameraTransform == null)
			{
				Camera c = GetComponentInChildren<Camera>();
				// With no child camera the rig's own transform is used, so camera then finds one
				// only if the rig itself has one.
				_cameraTransform = c != null ? c.transform : transform;
			}
			return _cameraTransform;
		}
	}
	public new Camera camera{get{return cameraTransform.GetComponent<Camera>();}}

	public UI2DSprite radialBlurAlt{get{return CBattleManager.GetInstance().radialBlurAlt;}}

	private Vector3 _originalEulerAngles;
	private Vector3 _originalPivot;
	private Vector3 _targetCameraPosition;
	/// <summary>Where the camera pivot is heading.</summary>
	public Vector3 targetCameraPosition{get{return _targetCameraPosition;}}
	/// <summary>The camera pivot, in the rig's space.</summary>
	public Vector3 position{get{return cameraTransform.localPosition;}set{cameraTransform.localPosition = value;}}

	private float _shakeTime;
	private float _shakeAmount;

	void Awake()
	{
		instance = this;
		_originalEulerAngles = transform.eulerAngles;
		// These starting values are what ResetTargetRotation and ResetTargetPivot return to.
		_originalPivot = _targetCameraPosition = cameraTransform.localPosition;
	}

	void OnDestroy()
	{
		if(instance == this)
			instance = null;
	}

	public void SetDifference(Vector3 difference)
	{
		_difference = difference;
		// The flag keeps LateUpdate from overwriting an offset set here with the one it would
		// measure.
		_hasDifference = true;
	}

	void LateUpdate()
	{
		if(target != null)
		{
			if(!_hasDifference)
				SetDifference(transform.position - target.position);
			// With followSpeed 8 at 60 fps the factor is about 0.13, closing that share of the gap
			// each frame; clamping keeps a long frame from overshooting.
			transform.position = Vector3.Lerp(transform.position, target.position + _difference, Mathf.Clamp01(Time.deltaTime * followSpeed));
		}
		if(_shakeTime > 0f)
		{
			_shakeTime -= Time.deltaTime;
			// Coroutines run before LateUpdate, so while shaking this wins over any pivot move;
			// the last frame adds no jitter, leaving the camera on the target pivot.
			cameraTransform.localPosition = _targetCameraPosition + (_shakeTime > 0f ? Random.insideUnitSphere * _shakeAmount : Vector3.zero);
		}
	}

	/// <summary>Shakes the camera for 0.2 s, by 0.05 units for each unit of strength.</summary>
	public void StartCameraShake(float strength)
	{
		_shakeTime = 0.2f;
		_shakeAmount = 0.05f * strength;
	}

	public void TargetEulerAnglesTo(Vector3 eulerAngles, float duration)
	{
		StopCoroutine("RotateCoroutine");
		// Passing a name lets StopCoroutine with the same name cancel an unfinished turn.
		StartCoroutine("RotateCoroutine", new object[]{eulerAngles, duration});
	}

	public void TargetPivotTo(Vector3 pivot, float duration)
	{
		// Stored first so a shake during the move centres on the destination.
		_targetCameraPosition = pivot;
		StopCoroutine("PivotCoroutine");
		StartCoroutine("PivotCoroutine", new object[]{pivot, duration});
	}

	public void ResetTargetRotation(float duration)
	{
		TargetEulerAnglesTo(_originalEulerAngles, duration);
	}

	public void ResetTargetPivot(float duration)
	{
		TargetPivotTo(_originalPivot, duration);
	}

	private IEnumerator RotateCoroutine(object[] args)
	{
		Quaternion from = transform.rotation, to = Quaternion.Euler((Vector3)args[0]);
		float duration = (float)args[1];
		// For a duration of 0.5, at t = 0.25 the rotation is halfway; a duration of zero or less
		// skips the loop and snaps to the target.
		for(float t = 0f; t < duration; t += Time.deltaTime)
		{
			transform.rotation = Quaternion.Slerp(from, to, t / duration);
			yield return null;
		}
		transform.rotation = to;
	}

	private IEnumerator PivotCoroutine(object[] args)
	{
		Vector3 from = cameraTransform.localPosition, to = (Vector3)args[0];
		float duration = (float)args[1];
		for(float t = 0f; t < duration; t += Time.deltaTime)
		{
			cameraTransform.localPosition = Vector3.Lerp(from, to, t / duration);
			yield return null;
		}
		cameraTransform.localPosition = to;
	}
}
