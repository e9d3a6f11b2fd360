using UnityEngine;
public class TapToStandUp : MonoBehaviour {

	public UILabel tapLabel;
	public Vector2 tapLabelFontSizeRange;
	public GameObject fingerTap1;
	public GameObject fingerTap2;

	public float interval;
	float _t;
	bool _b;

	public void SetActive(bool flag)
	{
		gameObject.SetActive(flag);
	}

	void OnEnable()
	{
		// Each enable restarts the blink with the large font and the second finger shown.
		_t = 0;
		_b = true;

		tapLabel.fontSize = (int)tapLabelFontSizeRange.y;
		fingerTap1.SetActive(!_b);
		fingerTap2.SetActive(_b);
	}

	void Update()
	{

		// Swaps font size and finger every interval seconds; _b = true means the next swap picks
		// the small size.
		if((_t+= Time.deltaTime) >= interval)
		{
			tapLabel.fontSize = (int)(_b ? tapLabelFontSizeRange.x : tapLabelFontSizeRange.y);
			fingerTap1.SetActive(_b);
			fingerTap2.SetActive(!_b);

			_b = !_b;
			_t = 0;
		}
	}
}
