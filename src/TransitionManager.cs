using UnityEngine;
using System.Collections;

/// <summary>
/// Fades the screen and changes scenes. It creates itself on first use and survives scene loads.
/// fadeAlpha is the black overlay's opacity, 0 clear and 1 black; fades run on real time, so they
/// still end while the game is paused.
/// </summary>
public class TransitionManager : MonoBehaviour {

	const float TRANSITION_FADE_TIME = 0.5f;

	static TransitionManager _instance;
	public static TransitionManager instance {
		get {
			if (_instance == null) {
				var go = new GameObject("TransitionManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<TransitionManager>();
			}
			return _instance;
		}
	}

	public float fadeAlpha { get; private set; }
	public bool isTransitioning { get; private set; }

	public void TransitionTo(string sceneName) {
		if (isTransitioning) {
			return;
		}
		StopAllCoroutines();
		StartCoroutine(TransitionCoroutine(sceneName));
	}

	IEnumerator TransitionCoroutine(string sceneName) {
		isTransitioning = true;
		yield return StartCoroutine(Fade(fadeAlpha, 1f, TRANSITION_FADE_TIME));
		Application.LoadLevel(sceneName);
		yield return null;
		isTransitioning = false;
		yield return StartCoroutine(Fade(1f, 0f, TRANSITION_FADE_TIME));
	}

	// Fades to black, holds, and fades back; callers start it bare, so it starts its own coroutine.
	public void FadeCoroutine(float fadeOutTime, float holdTime, float fadeInTime) {
		StartCoroutine(FadeOutHoldIn(fadeOutTime, holdTime, fadeInTime));
	}

	IEnumerator FadeOutHoldIn(float fadeOutTime, float holdTime, float fadeInTime) {
		yield return StartCoroutine(Fade(fadeAlpha, 1f, fadeOutTime));
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(holdTime));
		yield return StartCoroutine(Fade(1f, 0f, fadeInTime));
	}

	// true cuts to black and fades back in, hiding a camera cut; false fades to black.
	public void ControlFade(bool fadeIn) {
		StartCoroutine(fadeIn ? Fade(1f, 0f, TRANSITION_FADE_TIME) : Fade(fadeAlpha, 1f, TRANSITION_FADE_TIME));
	}

	IEnumerator Fade(float from, float to, float time) {
		float elapsed = 0f;
		fadeAlpha = from;
		while (elapsed < time) {
			elapsed += Time.unscaledDeltaTime;
			fadeAlpha = Mathf.Lerp(from, to, elapsed / time);
			yield return null;
		}
		fadeAlpha = to;
	}
}
