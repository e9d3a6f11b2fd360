/*
 * Wraps a UISlider that starts at 0 and sets its value either at once or through a spring-eased
 * iTween.
 */
using UnityEngine;

public class UISliderController : MonoBehaviour {

	public UISlider slider;
	public UI2DSprite foreground;
	public UI2DSprite background;

	void Start () {
		slider.value = 0;
	}

	public float GetValue() {
		return slider.value;
	}

	public void SetValue(float value, bool isAnimated = false, float fromValue = -1f, float time = 0.3f) {
		if (isAnimated) {
			// A negative fromValue (default -1) means animate from the slider's current value;
			// iTween.Stop cancels any earlier slide first.
			float frVal = fromValue < 0 ? slider.value : fromValue;
			
			iTween.Stop(gameObject);
			iTween.ValueTo(gameObject, iTween.Hash("from", frVal, "to", value, "time", time, "easetype", iTween.EaseType.spring, "onupdate", "AnimateSlider"));
		}
		else {
			slider.value = value;
		}
	}
	
	void AnimateSlider(float amount) {
		slider.value = amount;
	}
}
