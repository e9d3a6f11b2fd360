using UnityEngine;
using System.Collections;

//Is a UI. Has to be placed on a UI layer
public class BossWarning : MonoBehaviour
{
	//SerializeFields
	[SerializeField]
	private UIWidget _moistSprite;
	[SerializeField]
	private UISprite _warningSprite, _bossBattleSprite;

	//Color fading cycle
	public float colorFadeCycle = 0.0f;
	private float _colorFadeTime = 0.0f;

	//Time allocation
	public float warningBossBattleShowDuration = 0.0f, waitDuration = 0.0f, warningBossBattleHideDuration = 0.0f;
	
	//Cached variables
	private AudioManager _audioManager;
	
	//Original colors
	private Color _originalMoistColor = new Color();
	private Color _originalWarningColor = new Color();
	private Color _originalBossBattleColor = new Color();
	/// <summary>
	/// The original color is captured on first get; an all-zero Color counts as not captured, so
	/// such a color is read again on every get.
	/// </summary>
	public UIWidget moistSprite
	{
		get
		{
			if(_originalMoistColor == new Color() && _moistSprite != null) _originalMoistColor = _moistSprite.color;
			return _moistSprite;
		}
		set
		{
			_moistSprite = value;
			if(_moistSprite != null) _originalMoistColor = _moistSprite.color;
		}
	}
	public Color originalMoistColor
	{
		get{return _originalMoistColor;}
	}
	public UISprite warningSprite
	{
		get
		{
			if(_originalWarningColor == new Color() && _warningSprite != null) _originalWarningColor = _warningSprite.color;
			return _warningSprite;
		}
		set
		{
			_warningSprite = value;
			if(_warningSprite != null) _originalWarningColor = _warningSprite.color;
		}
	}
	public Color originalWarningColor
	{
		get{return _originalWarningColor;}
	}
	public UISprite bossBattleSprite
	{
		get
		{
			if(_originalBossBattleColor == new Color() && _bossBattleSprite != null) _originalBossBattleColor = _bossBattleSprite.color;
			return _bossBattleSprite;
		}
		set
		{
			_bossBattleSprite = value;
			if(_bossBattleSprite != null) _originalBossBattleColor = _bossBattleSprite.color;
		}
	}
	public Color originalBossBattleColor
	{
		get{return _originalBossBattleColor;}
	}
	/// <summary>
	/// Looked up on first use, then cached.
	/// </summary>
	public AudioManager audioManager{get{return _audioManager ?? (_audioManager = AudioManager.instance);}}

	void Awake ()
	{
	}

	void OnEnable()
	{
		//Reset color animation
		_colorFadeTime = 0.0f;
		// The getter on the left runs first and captures the original color before it is
		// reassigned.
		moistSprite.color = _originalMoistColor;
		warningSprite.color = _originalWarningColor;

		//Restart coroutine
		this.StopCoroutine("StartAnimationCoroutine");
		// Stopping first keeps a single running copy when re-enabled; both calls use the name so
		// they refer to the same coroutine.
		this.StartCoroutine("StartAnimationCoroutine");
	}

	void OnDisable()
	{
		this.StopCoroutine("StartAnimationCoroutine");
	}

	public void StartAnimation(string bossName)
	{
		// Music starts on every call; activation happens only when inactive, and OnEnable then
		// starts the animation.
		audioManager.play_bgm("Audio/BGM/Gangster1", true, true);

		//If animation is not playing currently, call the coroutine to start warning fading effect
		if(!this.gameObject.activeSelf) this.gameObject.SetActive(true);
	}

	private IEnumerator StartAnimationCoroutine()
	{
		//===========Showing of the warning & boss battle darts===========
		float t = 0;
		warningSprite.fillAmount = 0;
		warningSprite.invert = false;
		// The two banners always fill from opposite sides.
		bossBattleSprite.invert = !warningSprite.invert;
		// t grows before the compare; with a duration of 0 the loop is skipped and fill jumps to
		// 1.
		while((t += Time.deltaTime) < warningBossBattleShowDuration)
		{
			warningSprite.fillAmount = t / warningBossBattleShowDuration;
			bossBattleSprite.fillAmount = t / warningBossBattleShowDuration;
			yield return new WaitForEndOfFrame();
		}
		warningSprite.fillAmount = 1;
		bossBattleSprite.fillAmount = 1;

		//Waiting - (-0-)
		t = 0;
		while((t += Time.deltaTime) < waitDuration)
		{
			yield return new WaitForEndOfFrame();
		}


		//===========Exiting of the warning & boss battle darts===========
		t = 0;
		// Exit swaps both fill origins, then empties them.
		warningSprite.invert = true;
		bossBattleSprite.invert = !warningSprite.invert;
		while((t += Time.deltaTime) < warningBossBattleHideDuration)
		{
			warningSprite.fillAmount = 1 - (t / warningBossBattleHideDuration);
			bossBattleSprite.fillAmount = 1 - (t / warningBossBattleHideDuration);
			yield return new WaitForEndOfFrame();
		}
		warningSprite.fillAmount = 0;
		bossBattleSprite.fillAmount = 0;
		

		//Wait for a small amount to prevent display bug upon return
		t = 0;
		while( (t += Time.deltaTime) < 0.25f)
		{
			yield return new WaitForEndOfFrame();
		}

		//Set gameobject to be inactive so it can be activated again to activate ANIMATION
		this.gameObject.SetActive(false);
	}
	
	void Update ()
	{
		//===========Darker shade from the sides to accentuate the warningSprite, and the warningSprite = yellow fluctuations===========
		if((_colorFadeTime += Time.deltaTime) < colorFadeCycle)
		{
			// Triangle wave from 0 up to 1 and back to 0 over one cycle; with a 2 s cycle, _colorFadeTime
			// 1.5 gives 0.5. With a cycle of 0 nothing fades.
			float fraction = _colorFadeTime / colorFadeCycle * 2;
			if(fraction > 1) fraction = 2 - fraction;

			moistSprite.color = Color.Lerp(Color.clear, _originalMoistColor, fraction);
			warningSprite.color = Color.Lerp(Color.black, _originalWarningColor, fraction);
			bossBattleSprite.color = Color.Lerp(Color.black, _originalBossBattleColor, fraction);
		}
		else _colorFadeTime = 0.0f;
	}
}
