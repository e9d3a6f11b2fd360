/*
 * Switches the camera between normal play and a cinematic view using black fades, letterbox shades
 * and moves of the FixCameraFollow taken from EndScreenManager. Each public Start method restarts
 * its own coroutine by name. The In variants turn the camera toward a target and fade the shades
 * in while the UI container fades out, and the Out variants reverse that. The Fade variants hide
 * the camera retarget behind a short full-black fade, and isTransitioning is true while a
 * transition coroutine runs.
 */
using UnityEngine;
using System.Collections;

public class CinematicBackground : MonoBehaviour
{

	public UI2DSprite topShade;
	public UI2DSprite bottomShade;
	public UI2DSprite blackBackground;
	public UIWidget allUIContainerWidget;

	private bool _isTransitioning = false;
	public bool isTransitioning
	{
		get
		{
			return _isTransitioning;
		}
	}


	private FixCameraFollow _fixCameraFollow;
	protected FixCameraFollow fixCameraFollow
	{
		get
		{
			return _fixCameraFollow ?? (_fixCameraFollow = EndScreenManager.instance.fixCameraFollow);
		}
	}

	private Camera _fixCameraFollowCamera;
	protected Camera fixCameraFollowCamera
	{
		get
		{
			return _fixCameraFollowCamera ?? (_fixCameraFollowCamera = fixCameraFollow.camera);
		}
	}

	public CPController playerTransform
	{
		get
		{
			return CBattleManager.GetInstance().activePlayer;
		}
	}

	void OnEnable()
	{
		_isTransitioning = false;
	}

	/// <summary>
	/// Deactivation stops this object's coroutines, so the flag is cleared here rather than left
	/// true by an unfinished transition.
	/// </summary>
	void OnDisable()
	{
		_isTransitioning = false;
	}

	public void StartTransitionInFade(Transform target)
	{
		// StartCoroutine cannot run on an inactive object, so the object is activated first.
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		// Stopping by name before starting keeps only one copy of this transition running; this
		// works because the coroutine is also started by name.
		StopCoroutine("StartTransitionInFadeCoroutine");
		StartCoroutine("StartTransitionInFadeCoroutine", target);
	}

	private IEnumerator StartTransitionInFadeCoroutine(Transform target)
	{
		_isTransitioning = true;

		yield return StartCoroutine("FadeInBackgorundCoroutine", 0.05f);

		// The camera retargets while the screen is fully black, so the jump is hidden.
		fixCameraFollow.target = target;

		float t;

		float dur = 1.0f;
		
		Vector3 fixCameraFollowNextEulerAngles = new Vector3(12.5f, -180.0f, 0.0f);
		
		
		fixCameraFollow.TargetEulerAnglesTo(fixCameraFollowNextEulerAngles, dur);
		fixCameraFollow.TargetPivotTo(new Vector3(0.0f, 1.9f, 1.0f), dur);
		
		t = 0.0f;
		
		dur = 0.5f;
		
		// Waits 0.5 s behind the black screen before fading it out.
		while((t += Time.deltaTime) < dur)
		{
			yield return new WaitForEndOfFrame();
		}
		
		yield return StartCoroutine("FadeOutBackgorundCoroutine", 0.05f);
		yield return StartCoroutine("FadeInCinematicShadesCoroutine", 0.25f);

		_isTransitioning = false;
		
	}

	public void StartTransitionIn(Transform target)
	{
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		StopCoroutine("StartTransitionInCoroutine");
		StartCoroutine("StartTransitionInCoroutine", target);
	}

	private IEnumerator StartTransitionInCoroutine(Transform target)
	{
		// Clears any black or shades left by an earlier transition, since this variant does not
		// fade them.
		if(blackBackground.alpha > 0.0f)
		{
			SetCinematicBackgroundAlpha(0.0f);
		}

		if(topShade.alpha > 0.0f || bottomShade.alpha > 0.0f)
		{
			SetCinematicShadesAlpha(0.0f);
		}

		_isTransitioning = true;

		float t = 0.0f;
		float dur = 0.9f;

		Vector3 fixCameraFollowPos = fixCameraFollow.position;

		while((t += Time.deltaTime) < dur)
		{
			// Slerps from the position at entry toward targetCameraPosition, which is read again
			// each frame.
			fixCameraFollow.position = Vector3.Slerp(fixCameraFollowPos, fixCameraFollow.targetCameraPosition, t / dur);
			yield return new WaitForEndOfFrame();
		}

		fixCameraFollow.target = target;
		
		dur = 1.0f;
		
		Vector3 fixCameraFollowNextEulerAngles = new Vector3(12.5f, -180.0f, 0.0f);
		
		
		fixCameraFollow.TargetEulerAnglesTo(fixCameraFollowNextEulerAngles, dur);
		fixCameraFollow.TargetPivotTo(new Vector3(0.0f, 1.9f, 1.0f), dur);

		yield return StartCoroutine("FadeInCinematicShadesCoroutine", dur);

		_isTransitioning = false;

	}

	public void StartTransitionOutFade(Transform target)
	{
		StopCoroutine("StartTransitionOutFadeCoroutine");
		StartCoroutine("StartTransitionOutFadeCoroutine", target);
	}

	private IEnumerator StartTransitionOutFadeCoroutine(Transform target)
	{
		_isTransitioning = true;
		
		yield return StartCoroutine("FadeOutCinematicShadesCoroutine", 0.25f);
		yield return StartCoroutine("FadeInBackgorundCoroutine", 0.05f);
		
		fixCameraFollow.target = target;
		
		float t;
		
		float dur = 0.35f;
		
		fixCameraFollow.ResetTargetRotation(dur);
		fixCameraFollow.ResetTargetPivot(dur);
		
		t = 0.0f;
		
		dur = 0.5f;
		
		while((t += Time.deltaTime) < dur)
		{
			yield return new WaitForEndOfFrame();
		}
		
		yield return StartCoroutine("FadeOutBackgorundCoroutine", 0.05f);

		_isTransitioning = false;
		
		// Hides the whole object once the camera is back; OnDisable also clears the flag.
		gameObject.SetActive(false);
		
	}

	public void StartTransitionOut(Transform target)
	{
		StopCoroutine("StartTransitionOutCoroutine");
		StartCoroutine("StartTransitionOutCoroutine", target);
	}

	private IEnumerator StartTransitionOutCoroutine(Transform target)
	{
		_isTransitioning = true;

		float t;
		float dur = 0.35f;

		// The rotation and pivot resets run alongside the 0.25 s shade fade below.
		fixCameraFollow.ResetTargetRotation(dur);
		fixCameraFollow.ResetTargetPivot(dur);

		yield return StartCoroutine("FadeOutCinematicShadesCoroutine", 0.25f);
		
		t = 0.0f;
		dur = 1.0f;
		Vector3 fixCameraFollowPos = fixCameraFollow.position;
		
		
		while((t += Time.deltaTime) < dur)
		{
			fixCameraFollow.position = Vector3.Slerp(fixCameraFollowPos, fixCameraFollow.targetCameraPosition, t / dur);
			yield return new WaitForEndOfFrame();
		}
		
		fixCameraFollow.target = target;

		_isTransitioning = false;
	}

	private IEnumerator FadeInBackgorundCoroutine(float dur)
	{
		float t = 0.0f;

		// t is advanced before the test, so the loop exits before the ratio reaches 1, and the
		// line after sets the exact end value. For example, with dur 0.05 s at 30 fps, alpha is
		// 0.67 on the first frame, then the loop ends and alpha becomes 1.
		while((t += Time.deltaTime) < dur)
		{
			SetCinematicBackgroundAlpha(t / dur);
			yield return new WaitForEndOfFrame();
		}
		SetCinematicBackgroundAlpha(1.0f);
	}

	private IEnumerator FadeOutBackgorundCoroutine(float dur)
	{
		float t = 0.0f;
		while((t += Time.deltaTime) < dur)
		{
			SetCinematicBackgroundAlpha(1 - (t/dur));
			yield return new WaitForEndOfFrame();
		}
		SetCinematicBackgroundAlpha(0.0f);
	}

	private IEnumerator FadeInCinematicShadesCoroutine(float dur)
	{
		float t = 0.0f;

		while((t += Time.deltaTime) < dur)
		{
			// The UI container's alpha runs opposite to the shades, so the HUD fades out as the
			// letterbox fades in.
			SetWidgetsAlpha((1 - (t/dur)), allUIContainerWidget);
			SetCinematicShadesAlpha(t / dur);
			yield return new WaitForEndOfFrame();
		}
		SetWidgetsAlpha(0.0f, allUIContainerWidget);
		SetCinematicShadesAlpha(1.0f);
	}

	private IEnumerator FadeOutCinematicShadesCoroutine(float dur)
	{
		float t = 0.0f;

		while((t += Time.deltaTime) < dur)
		{
			SetCinematicShadesAlpha(1 - (t/dur));
			SetWidgetsAlpha((t/dur), allUIContainerWidget);
			yield return new WaitForEndOfFrame();
		}
		SetWidgetsAlpha(1.0f, allUIContainerWidget);
		SetCinematicShadesAlpha(0.0f);
	}

	public void SetCinematicShadesAlpha(float val)
	{
		SetWidgetsAlpha(val, topShade, bottomShade);
	}

	public void SetCinematicBackgroundAlpha(float val)
	{
		SetWidgetsAlpha(val, blackBackground);
	}

	public void SetWidgetsAlpha(float val, params UIWidget[] widgets)
	{
		for(int i = 0; i < widgets.Length; i++)
		{
			widgets[i].alpha = val;
		}
	}

}
