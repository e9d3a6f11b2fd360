/*
 * Plays a two-label stage intro and outro, and animates the main label's vertical gradient.
 * StartTransitionIn activates the object and runs a coroutine that slides the fight label in from
 * the left and its shadow from the right with iTween. It then nudges the two labels apart
 * diagonally while scaling the whole object up. StartTransitionOut runs the reverse and finally
 * deactivates the object. Update runs every frame, blending the fight label's gradient between its
 * captured original colors and their swapped order.
 */
using UnityEngine;
using System.Collections;
using MKGlowSystem;
public class StageEntrance : MonoBehaviour {
	[SerializeField]
	private UILabel _fightLabel;

	[SerializeField]
	private UILabel _shadowLabel;

	/// <summary>
	/// The getter recaptures the gradient colors while either stored one is still default (all
	/// components zero), so the first read records the label's configured colors. The setter
	/// recaptures them on every non-null assignment.
	/// </summary>
	public UILabel fightLabel{
		get{
			if (_gradientTopOriginalColor == default(Color) || _gradientBottomOriginalColor == default(Color)) {
				if(_fightLabel != null){
					_gradientTopOriginalColor = _fightLabel.gradientTop;
					_gradientBottomOriginalColor = _fightLabel.gradientBottom;
				}
			}
			return _fightLabel;
		}set{
			if ((_fightLabel = value) != null) {
				_gradientTopOriginalColor = _fightLabel.gradientTop;
				_gradientBottomOriginalColor = _fightLabel.gradientBottom;
			}
		}
	}

	public UILabel shadowLabel{
		get{
			return _shadowLabel;
		}
	}



	public float originalScaleSize;
	public float nextScaleSize;
	public float transitionInTime;
	public float waitTime;
	public float transitionOutTime;
	private AudioManager _audioManager;
	/// <summary>
	/// Resolves the AudioManager singleton on first use and caches it.
	/// </summary>
	public AudioManager audioManager{get{return _audioManager ?? (_audioManager = AudioManager.instance);}}

	Color _gradientTopOriginalColor = default(Color);
	Color _gradientBottomOriginalColor = default(Color);

	public Color gradientTopOriginalColor{get{return _gradientTopOriginalColor;}}
	public Color gradientBottomOriginalColor{get{return _gradientBottomOriginalColor;}}


	void OnEnable () {}
	void OnDisable(){
		iTween.Stop(this.gameObject);
	}
	/// <summary>
	/// The object is activated first because Unity cannot start a coroutine on an inactive object.
	/// Stopping by name before starting restarts the animation instead of running two copies, and
	/// that only works because the coroutine is started by name.
	/// </summary>
	public void StartTransitionIn(){
		if(!gameObject.activeSelf)
			gameObject.SetActive(true);
		StopCoroutine("StartTransitionInCoroutine");
		StartCoroutine("StartTransitionInCoroutine");
	}
	public void StartTransitionOut(){
		if(!gameObject.activeSelf)
			gameObject.SetActive(true);
		StopCoroutine("StartTransitionOutCoroutine");
		StartCoroutine("StartTransitionOutCoroutine");
	}
	IEnumerator StartTransitionInCoroutine(){
		audioManager.play_sfx ("Audio/SFX2.0/Fight v2 intro");

		// Restoring the original gradient and zeroing _tvEffectTime restarts the Update color
		// cycle from its beginning for each intro.
		fightLabel.gradientTop = gradientTopOriginalColor;
		fightLabel.gradientBottom = gradientBottomOriginalColor;

		_tvEffectTime = 0.0f;
		float offset = 5f;
		float offsetTime = 0.25f;
		float t;
		float doubleScreenWidth = StaticUtilities.ScreenSupport.fixedUIManualWidth*2;
		fightLabel.transform.localPosition = Vector3.zero;
		shadowLabel.transform.localPosition = Vector3.zero;
		// MoveFrom puts each label at the given local position and tweens it back to zero. The
		// fight label therefore enters from two UI widths to the left and the shadow from two
		// widths to the right.
		iTween.MoveFrom(fightLabel.gameObject, iTween.Hash("position",new Vector3(-doubleScreenWidth , 0f, 0f),"time", transitionInTime, "islocal", true));
		iTween.MoveFrom(shadowLabel.gameObject, iTween.Hash("position",new Vector3(doubleScreenWidth , 0f, 0f), "time", transitionInTime, "islocal", true));
		// Time is added before the comparison, so the loop ends on the first frame that elapsed
		// time reaches the duration. A zero or negative duration yields no frames at all.
		for(t = 0; (t+=Time.deltaTime) < transitionInTime;){
			yield return new WaitForEndOfFrame();
		}
		iTween.MoveTo(fightLabel.gameObject,   iTween.Hash("position",new Vector3(-offset, offset,0), "time", offsetTime, "islocal", true));
		iTween.MoveTo(shadowLabel.gameObject,   iTween.Hash("position",new Vector3(offset, -offset,0), "time", offsetTime, "islocal", true));
		for(t = 0; (t+=Time.deltaTime) < offsetTime;){
			// Example: with originalScaleSize 1, nextScaleSize 1.2 and 0.125 s elapsed of 0.25,
			// the scale is 1.1.
			transform.localScale = Vector3.one * Mathf.Lerp(originalScaleSize, nextScaleSize, t/offsetTime);
			yield return new WaitForEndOfFrame();
		}
		// The loop exits before t/offsetTime reaches 1, so the final scale is set exactly here.
		transform.localScale = Vector3.one*nextScaleSize;
	}

	IEnumerator StartTransitionOutCoroutine(){
		float offset = 5f;
		float offsetTime = 0.25f;
		float t;
		float doubleScreenWidth = StaticUtilities.ScreenSupport.fixedUIManualWidth*2;
		// Snaps both labels to the offset pose the intro ends in, so the outro starts from the
		// same place even if the intro was cut short.
		fightLabel.transform.localPosition = new Vector3(-offset, offset,0);
		shadowLabel.transform.localPosition = new Vector3(offset, -offset,0);
		iTween.MoveTo(fightLabel.gameObject,   iTween.Hash("position",new Vector3(0,0,0), "time", offsetTime, "islocal", true));
		iTween.MoveTo(shadowLabel.gameObject,   iTween.Hash("position",new Vector3(0,0,0), "time", offsetTime, "islocal", true));
		for(t = 0; (t+=Time.deltaTime) < offsetTime;){
			transform.localScale = Vector3.one * Mathf.Lerp(nextScaleSize, originalScaleSize, t/offsetTime);
			yield return new WaitForEndOfFrame();
		}
		transform.localScale = Vector3.one*originalScaleSize;
		audioManager.play_sfx ("Audio/SFX2.0/Fight v2 outtro");

		// Exit directions mirror the entry: the fight label leaves to the right and the shadow to
		// the left.
		iTween.MoveTo(fightLabel.gameObject, iTween.Hash("position",new Vector3(doubleScreenWidth , 0f, 0f),"time", transitionOutTime, "islocal", true));
		iTween.MoveTo(shadowLabel.gameObject, iTween.Hash("position",new Vector3(-doubleScreenWidth , 0f, 0f), "time", transitionOutTime, "islocal", true));
		for(t = 0; (t+=Time.deltaTime) < transitionOutTime;){
			yield return new WaitForEndOfFrame();
		}
		// Deactivating ends this coroutine and triggers OnDisable, which stops tweens on this
		// object.
		gameObject.SetActive(false);
	}

	public float tvEffectCycle;
	private float _tvEffectTime;
	IEnumerator StartAnimationCoroutine(){
		float t;
		yield return StartCoroutine("StartTransitionInCoroutine");
		for(t = 0; (t+=Time.deltaTime) < waitTime;){
			yield return new WaitForEndOfFrame();
		}
		yield return StartCoroutine("StartTransitionOutCoroutine");
	}

	void Update () {
		
		if((_tvEffectTime += Time.deltaTime) < tvEffectCycle) {
			// percentage rises from 0 to 2 over one cycle and is folded back into a ping-pong.
			// With a 2 s cycle, 0.5 s gives 0.5 and 1.5 s gives 1.5, folded to 0.5. At 0 the
			// colors are swapped; at mid-cycle they are the originals.
			float percentage = (_tvEffectTime / tvEffectCycle) * 2;
			if(percentage > 1)
				percentage = 2 - percentage;
			fightLabel.gradientTop = Color.Lerp(_gradientBottomOriginalColor, _gradientTopOriginalColor, percentage);
			fightLabel.gradientBottom = Color.Lerp(_gradientTopOriginalColor, _gradientBottomOriginalColor, percentage);
		} else {
			// On wrap the label is not updated that frame. A tvEffectCycle of zero or less resets
			// every frame, so the gradient is never blended.
			_tvEffectTime = 0.0f;
		}

	}
}
