/*
 * Animates a tutorial pointer arrow that only stays active while the player is in the tutorial: it
 * spins steadily around its local x axis and, after popping in from zero scale, bobs 10 units each
 * way along one axis until stopped.
 */
using UnityEngine;
using System.Collections;

public class TutorialArrowAnimation : MonoBehaviour {

	public enum ArrowOrientation { Horizontal, Vertical }
	
	public ArrowOrientation orientation;
	
	public bool willAnimate;

	private Transform cachedTransform;
	
	void OnEnable () {
		if (!PlayerDataController.instance.isTutorial) {
			gameObject.SetActive(false);
			return;
		}
		cachedTransform = transform;
		Play();
	}

	void Update() {
		// Uses scaled deltaTime at 120 degrees per second, so the spin halts while Time.timeScale
		// is 0, unlike the bob tweens, which ignore time scale.
		cachedTransform.Rotate(Vector3.right * Time.deltaTime * 120);
	}
	
	public void Play() {
		willAnimate = true;
		StartCoroutine("Animate");
	}
	
	public void Stop() {
		willAnimate = false;
		// Stopping the coroutine leaves any move tween already started to run to its end.
		StopCoroutine("Animate");
	}

	IEnumerator Animate () {
		// Base position is read once per run; each cycle goes to base+10 then base-10, 0.5s
		// apiece, so a full swing takes 1s.
		float posX = cachedTransform.localPosition.x;
		float posY = cachedTransform.localPosition.y;
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "ignoretimescale", true));
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));
		while (willAnimate) {
			if (orientation == ArrowOrientation.Horizontal) {
				iTween.MoveTo(gameObject, iTween.Hash("x", posX + 10, "time", 0.5f, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutQuad));
			} else {
				iTween.MoveTo(gameObject, iTween.Hash("y", posY + 10, "time", 0.5f, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutQuad));
			}
			yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));
			if (orientation == ArrowOrientation.Horizontal) {
				iTween.MoveTo(gameObject, iTween.Hash("x", posX - 10, "time", 0.5f, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutQuad));
			} else {
				iTween.MoveTo(gameObject, iTween.Hash("y", posY - 10, "time", 0.5f, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeInQuad));
			}
			yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));
		}
	}

}
