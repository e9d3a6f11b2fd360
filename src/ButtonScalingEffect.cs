using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pulses this object's scale between 1 and scaleUp while it is enabled. After startDelay a
/// coroutine tweens up over scaleDuration, back to 1 over scaleDuration, then waits scaleDelay
/// more. With the defaults one pulse to 1.05 and back takes 1 second. OnEnable resets the scale,
/// and disabling stops the loop.
/// </summary>
public class ButtonScalingEffect : MonoBehaviour {

	public float startDelay = 0.5f;
	public float scaleDelay = 0.0f;
	public float scaleDuration = 0.5f;
	public Vector3 scaleUp = new Vector3 (1.05f, 1.05f, 1.05f);


	void OnEnable() {
		transform.localScale = Vector3.one;
		Invoke("StartScale", startDelay);
	}

	void OnDisable() {
		StopScale();
	}

	public void StopScale() {
		StopCoroutine("StartScaleCoroutine");
	}

	public void StartScale() {
		if (gameObject.activeSelf) {
			// Stopping first keeps only one loop running when StartScale is called again.
			StopScale();
			StartCoroutine("StartScaleCoroutine");
		}
	}

	public IEnumerator StartScaleCoroutine() {
		if (gameObject.activeSelf) {
			bool willScaleUp = true;
			while(true) {
				if (willScaleUp) {
					TweenScale.Begin(gameObject, scaleDuration, scaleUp);
					yield return new WaitForSeconds(scaleDuration);
					willScaleUp = false;
				}
				else {
					TweenScale.Begin(gameObject, scaleDuration, Vector3.one);
					yield return new WaitForSeconds(scaleDuration + scaleDelay);
					willScaleUp = true;
				}
			}
		}
	}
}
