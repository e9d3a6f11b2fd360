using UnityEngine;
public class TapToStandUp : MonoBehaviour {

	public UILabel tapLabel;
	public Vector2 tapLabelFontSizeRange;
	public GameObject fingerTap1;
	public GameObject fingerTap2;

	public float interval;
	float _t;
	bool _isLarge;

	public void SetActive(bool flag)
	{
		gameObject.SetActive(flag);
	}

	void OnEnable()
	{
		// Each enable restarts the blink with the large font and the second finger shown.
		_t = 0;
		_isLarge = true;

		tapLabel.fontSize = (int)tapLabelFontSizeRange.y;
		fingerTap1.SetActive(!_isLarge);
		fingerTap2.SetActive(_isLarge);
	}

	void Update()
	{

		// Swaps font size and finger every interval seconds; _isLarge = true means the next swap picks
		// the small size.
		if((_t+= Time.deltaTime) >= interval)
		{
			tapLabel.fontSize = (int)(_isLarge ? tapLabelFontSizeRange.x : tapLabelFontSizeRange.y);
			fingerTap1.SetActive(_isLarge);
			fingerTap2.SetActive(!_isLarge);

			_isLarge = !_isLarge;
			_t = 0;
		}
	}
}
