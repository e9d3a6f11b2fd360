/*
 * Pulses a glow sprite's alpha forever while the object is enabled. After startDelay a coroutine
 * fades it to 1 over glowDuration, then to 0, then waits glowDelay more. With the defaults of 0.5
 * and 0 one cycle takes 1 second. Disabling stops the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ButtonGlowEffect : MonoBehaviour {

	public UI2DSprite glowSprite;
	public float startDelay = 0.5f;
	public float glowDelay = 0.0f;
	public float glowDuration = 0.5f;

	void OnEnable() {
		transform.localScale = Vector3.one;
		Invoke("StartGlow", startDelay);
	}

	void OnDisable() {
		StopGlow();
	}

	public void StopGlow() {
		// The coroutine is started by name, which is what lets this string form of StopCoroutine
		// stop it.
		StopCoroutine("StartGlowCoroutine");
	}

	public void StartGlow() {
		if (gameObject.activeSelf) {
			// Stops any running loop first so repeated calls never stack two loops.
			StopGlow();
			StartCoroutine("StartGlowCoroutine");
		}
	}

	public IEnumerator StartGlowCoroutine() {
		if (gameObject.activeSelf) {
			bool willGlow = true;
			while(true) {
				if (willGlow) {
					TweenAlpha.Begin(glowSprite.gameObject, glowDuration, 1f);
					yield return new WaitForSeconds(glowDuration);
					willGlow = false;
				}
				else {
					TweenAlpha.Begin(glowSprite.gameObject, glowDuration, 0f);
					yield return new WaitForSeconds(glowDuration + glowDelay);
					willGlow = true;
				}
			}
		}
	}
}
