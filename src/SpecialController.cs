/*
 * Drives an on-screen special-attack button with a segmented gauge. AddGauge2 only records a
 * pending amount, and AutoFillAmountCoroutine, started from OnEnable, drains that amount into
 * gaugeValue over unscaled time and updates the fill sprite. Button availability is decided at
 * once from the shown value plus the pending value. Color transitions run either directly through
 * SetGaugeAnimation or one at a time through a queue fed by UpdateGaugeAnimationQueue. Each Update
 * polls touches against the box collider and sends press, down and up events to the shared
 * JoyStickController.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SpecialController : MonoBehaviour {
	private JoyStickController _joystickController;
	protected JoyStickController joystickController {
		get {
			return _joystickController ?? (_joystickController = JoyStickController.instance);
		}
	}
	private bool isPressed;
	private bool onExitOnce;
	private BoxCollider boxCollider;
	private Camera nguiCam;
	
	private Collider _collider;
	public new Collider collider{
		get{
			return _collider ?? (_collider = GetComponent<Collider>());
		}
	}
	
	[SerializeField]
	private ParticleSystem _specialGlowEffect;
	
	[SerializeField]
	private UIButton _button;
	
	private float _gaugeValue;

	/// <summary>
	/// Shown gauge plus the amount still waiting to be animated in. Availability checks and
	/// gaugeIndex use this total, so the button reacts before the fill catches up.
	/// </summary>
	protected float trueGaugeValue{get{return gaugeValue + _unaddedGaugeValue;}}

	public float gaugeValue{
		get{return _gaugeValue;}
		// Clamped to the range from 0 to the number of gauge colors, so each color is one whole
		// bar. With 3 colors, setting 4.2 stores 3.
		set{_gaugeValue = Mathf.Clamp(value, 0f, _gaugeColors.Count);}
	}
	/// <summary>
	/// Whole bars, counting pending gauge. For example, 1.4 shown plus 0.7 pending gives 2.
	/// </summary>
	public int gaugeIndex{get{return Mathf.FloorToInt(trueGaugeValue);}}
	public float gaugeCeiled{get{return Mathf.Ceil(gaugeValue);}}
	
	private int _specialGaugeIndex;
	public int specialGaugeIndex{get{return _specialGaugeIndex;}}

	private float _unaddedGaugeValue;

	[SerializeField]
	private List<Color> _gaugeColors;

	[SerializeField]
	private List<Color> _gaugeLerpColors;

	public bool canSpecialAttack2{get{return trueGaugeValue >= 1f;}}
	public bool isSpecialAttackMax2{get{return trueGaugeValue >= gaugeCount;}}

	public ParticleSystem specialGlowEffect{
		get{
			return _specialGlowEffect ?? (_specialGlowEffect = gameObject.GetComponentInChildren<ParticleSystem>());
		}
	}
	public bool enableSpecialGlowEmission{
		get{return specialGlowEffect.enableEmission;}
		set{
			// Turning the glow on is refused below one whole bar, while turning it off always goes
			// through.
			if(value && !canSpecialAttack2)
				return;
			specialGlowEffect.enableEmission = value;
			if(value){
				// The glow takes the color of the highest full bar. Index 1 uses the fixed
				// alternative first color, and higher indexes use gaugeColors[gaugeIndex - 1], so
				// a full 3-color gauge uses gaugeColors[2].
				specialGlowEffect.startColor = gaugeIndex == 1 ? _alternativeFirstGaugeColor : gaugeColors[gaugeIndex - 1];
			}
		}
	}

	protected bool _isAnimating;

	public List<Color> gaugeColors{get{return _gaugeColors;}}
	protected Color _alternativeFirstGaugeColor{get{return new Color(120f/255f, 255f/255f, 255f/255f, 255f/255f);}}

	public int gaugeCount{get{return _gaugeColors.Count;}}
	protected Color disabledColor{get{return new Color(1f, 1f, 1f, 0.6f);}}

	[SerializeField]
	private UISprite _gauge;
	private List<UISprite> _gauges;
	public List<UISprite> gauges{
		get{
			// Built on first access from the serialized sprite plus one clone per extra color.
			// Each clone is parented here, copies the template's transform values and sits one
			// depth above it, so the list size equals the color count.
			if(_gauges == null){
				_gauges = new List<UISprite>();
				_gauges.Add(_gauge);
				for(int i = 1; i < _gaugeColors.Count; i++){
					UISprite gauge = Instantiate(_gauge);
					gauge.cachedTransform.parent = transform;
					StaticUtilities.CopyTransformValues(gauge.cachedTransform, _gauge.transform);
					gauge.depth += 1;
					_gauges.Add(gauge);
				}
			}
			return _gauges;
		}
	}

	[SerializeField]
	private UI2DSprite _circle;

	[SerializeField]
	private UISprite _line;

	[SerializeField]
	private UIWidget _icon;

	[SerializeField]
	private Transform _burnEffect;

	public Transform burnEffect{get{return _burnEffect ?? (_burnEffect = GameObject.Find("BurnEffectContainer").transform);}}

	[SerializeField]
	private ParticleSystem _burnEffectParticle;

	public ParticleSystem burnEffectParticle{get{return _burnEffectParticle ?? (_burnEffectParticle = burnEffect.GetComponentInChildren<ParticleSystem>());}}
	private Queue<object[]> _gaugeAnimationQueue = new Queue<object[]>();

	public void AddGauge2(float val){
		// At a full gauge only additions are ignored. Negative values still go through, so the
		// gauge can be spent.
		if(isSpecialAttackMax2 && val >= 0f)
			return;

		_unaddedGaugeValue += val;

		// Fractional part of the new total. A remainder within 0.01 of a whole bar is rounded up:
		// a total of 1.995 gets 0.005 more and becomes exactly 2.
		float fraction = _unaddedGaugeValue + gaugeValue - gaugeIndex;
		if(fraction >= 0.99f && fraction < 1f)
			_unaddedGaugeValue += 1f - fraction;

		// Collider, button and glow follow the total at once, before the fill animation has caught
		// up.
		collider.enabled = canSpecialAttack2;
		_button.enabled = canSpecialAttack2;
		enableSpecialGlowEmission = canSpecialAttack2;
	}

	public void AutoGaugeFill(){
		StopCoroutine("AutoFillAmountCoroutine");
		StartCoroutine("AutoFillAmountCoroutine", gauges);

		StopCoroutine("GaugeQueueAnimatorCoroutine");
		StartCoroutine("GaugeQueueAnimatorCoroutine");
	}
	private IEnumerator AutoFillAmountCoroutine(System.Collections.Generic.List<UISprite> sps){
		UISprite sp1 = sps[0];
		while(true){
			if(_unaddedGaugeValue != 0f){
				// Pending gauge moves into gaugeValue at 1.5 bars a second when adding and at 3.5
				// when removing, on unscaled time.
				float rate = _unaddedGaugeValue < 0f ? -3.5f : 1.5f;
				float delta = rate * Time.unscaledDeltaTime;
				// The step is capped at what is pending. With 0.1 pending, a 0.024 step becomes
				// 0.1; with -0.02 pending, a -0.056 step becomes -0.02.
				if(rate > 0f && delta > _unaddedGaugeValue || rate < 1f && delta < _unaddedGaugeValue)
					delta = _unaddedGaugeValue;
				_unaddedGaugeValue -= delta;

				_unaddedGaugeValue = rate < 0f ? Mathf.Min(_unaddedGaugeValue, 0f) : Mathf.Max(_unaddedGaugeValue, 0f);

				gaugeValue = Mathf.Clamp(gaugeValue + delta, 0f, gaugeCount);
				// Only the first sprite's fill changes, as a share of all bars: with 3 bars and
				// gaugeValue 1.5 it is half filled.
				sp1.fillAmount = gaugeValue / gauges.Count;
			}
			yield return null;
		}
	}

	protected void UpdateGaugeAnimationQueue(string coroutineName, int index){
		// The index is recorded at once, while the matching animation may wait behind earlier
		// queued ones.
		_specialGaugeIndex = index;
		_gaugeAnimationQueue.Enqueue(new object[]{coroutineName, index});
	}
	private IEnumerator GaugeQueueAnimatorCoroutine(){
		while(true){
			if(_gaugeAnimationQueue.Count > 0){
				object[] objs = _gaugeAnimationQueue.Dequeue();
				// Each entry holds a coroutine name and an index. It is started and awaited before
				// the next entry is dequeued, so queued color changes never overlap.
				yield return StartCoroutine(string.Format("{0}", objs[0]), int.Parse(string.Format("{0}", objs[1])));
			}else{
				yield return null;
			}
		}
	}

	public void SetGaugeAnimation(bool full, int index){
		StopCoroutine("FullGaugeAnimation2Coroutine");
		StopCoroutine("ResetGaugeAnimation2Coroutine");
		StartCoroutine(full ? "FullGaugeAnimation2Coroutine" : "ResetGaugeAnimation2Coroutine", index);
	}
	private IEnumerator FullGaugeAnimation2Coroutine(int index){
		// Takes a 1-based bar count. Index 1 fades from the disabled color to the alternative
		// first color, and index 2 fades from the alternative color to gaugeColors[1].
		index--;
		_isAnimating = true;

		bool isFirstIndex = index == 0;

		collider.enabled = true;

		float t = 0f;
		float dur = 0.4f;

		Color fromColorTween = isFirstIndex ? disabledColor : gaugeColors[index - 1];
		if(index - 1 == 0)
			fromColorTween = _alternativeFirstGaugeColor;
		Color toColorTween = gaugeColors[index];
		if(index == 0)
			toColorTween = _alternativeFirstGaugeColor;

		// The button's own colors jump to the target at once and use gaugeColors[index], even
		// where the tween uses the alternative color.
		_button.hover = _button.pressed = _button.defaultColor = gaugeColors[index];

		// A 0.4 s fade of the circle, line and icon is followed by a 0.4 s hold, and _isAnimating
		// stays true throughout.
		while((t += Time.unscaledDeltaTime) < dur){
			Color gradientColor = Color.Lerp(fromColorTween, toColorTween, t/dur);
			_circle.color = gradientColor;
			_line.color = gradientColor;
			_icon.color = gradientColor;
			yield return null;
		}
		t = 0f;
		while((t += Time.unscaledDeltaTime) < dur){
			yield return null;
		}

		_isAnimating = false;
	}
	private IEnumerator ResetGaugeAnimation2Coroutine(int index){
		// Takes a 0-based index. Index 1 fades from gaugeColors[1] to the alternative first color,
		// and index 0 fades to the disabled color and turns the collider off.
		_isAnimating = true;
		bool isFirstIndex = index == 0;

		if(isFirstIndex)
			collider.enabled = false;


		float t = 0f;
		float dur = 0.125f;

		Color fromColorTween = gaugeColors[index];
		if(index == 0)
			fromColorTween = _alternativeFirstGaugeColor;
		Color toColorTween = isFirstIndex ? disabledColor : gaugeColors[index-1];
		if(index - 1 == 0)
			toColorTween = _alternativeFirstGaugeColor;

		_button.hover = _button.pressed = _button.defaultColor = toColorTween;

		while((t += Time.unscaledDeltaTime) < dur){
			Color gradientColor = Color.Lerp(fromColorTween, toColorTween, t/dur);
			_circle.color = gradientColor;
			_line.color = gradientColor;
			_icon.color = gradientColor;
			yield return null;
		}
		_isAnimating = false;
	}

	void OnEnable(){
		AutoGaugeFill();
	}

	void OnDisable(){
		// This also stops the fill loop and the queue animator. OnEnable restarts them, and queued
		// entries stay in the queue.
		StopAllCoroutines();
	}

	void Start () {
		boxCollider = GetComponent<BoxCollider>();
		// Touch checks in Update rely on these lookups and on a camera named NGUICamera existing
		// in the scene.
		nguiCam = GameObject.Find("NGUICamera").GetComponent<Camera>();
		
		_icon.transform.localScale = Vector3.one;
		_icon.color = disabledColor;
	}
	
	void Update () {
		isPressed = false;
		//control if any touch is within the button
		if(Input.touchCount > 0){
			for(int i = 0; i < Input.touchCount; i++){
				if(CheckIfTouchInsideCollider(Input.touches[i].position))
					isPressed = true;
			}
		}

		//on press
		if(isPressed){
			// SpecialPress is sent on every held frame, while SpecialDown is sent only on the
			// first frame, guarded by onExitOnce.
			joystickController.SpecialPress();

			if(!onExitOnce){
				OnSpecialBtnEnter();
				onExitOnce = true;
			}
		}
		//on release
		else{
			// Runs on every frame without a touch, but only the first of those after a press
			// scales the icon back and sends SpecialUp.
			OnSpecialBtnExit();
		}
	}

	private void OnSpecialBtnEnter(){
		_icon.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);

		joystickController.SpecialDown();
	}
	private void OnSpecialBtnExit(){
		if(onExitOnce){
			_icon.transform.localScale = Vector3.one;
			
			onExitOnce = false;

			joystickController.SpecialUp();
		}
	}

	private bool CheckIfTouchInsideCollider(Vector3 touchPoint){
		Vector3 point = nguiCam.ScreenToWorldPoint(touchPoint);
		return boxCollider.bounds.Contains(point);
	}
}
