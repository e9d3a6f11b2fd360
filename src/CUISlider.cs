/*
 * Shows a slider value with two foreground layers, where one layer jumps to a new value and the
 * other catches up. SetValue records the target in _trueValue and moves one layer at once. Update
 * then waits preAdjustmentDelay seconds and lerps the other layer over
 * foregroundAdjustmentDuration seconds. The widget and sprite accessors search once and cache
 * their result.
 */
using UnityEngine;

public class CUISlider : UISlider
{
#region Inherited Methods

	protected override void OnStart ()
	{
		base.OnStart ();
	}

	/// <summary>
	/// Syncs the second layer to the current value on each enable, replacing the -1 start value of
	/// _value2.
	/// </summary>
	void OnEnable()
	{
		value2 = this.value;
	}

	protected override void Update ()
	{
		base.Update ();

		if(_valueDirty)
		{
			if(_preAdjustmentCurrentTime < preAdjustmentDelay)
			{
				_preAdjustmentCurrentTime += Time.deltaTime;
			}
			else
			{
				_foregroundAdjustmentCurrentTime += Time.deltaTime;

				// Each frame lerps from the layer's current level, not from its start, so the gap
				// closes faster than linearly. When t reaches 1 the layer lands exactly on the
				// target.
				float t = Mathf.Clamp01(_foregroundAdjustmentCurrentTime / foregroundAdjustmentDuration);

				if(_isValue1Animation)
				{
					this.value = Mathf.Lerp(this.value, value2, t);
				}
				else
				{
					this.value2 = Mathf.Lerp(this.value2, this.value, t);
				}

				if(t >= 1.0f)
				{
					_valueDirty = false;
				}
			}
		}
	}
#endregion

#region Properties
	private bool _foregroundWidget2CheckDirty;
	private UIWidget _foregroundWidget2;
	public UIWidget foregroundWidget2
	{
		get
		{
			if(!_foregroundWidget2CheckDirty)
			{
				// Inactive children count too. The first widget that is neither foreground nor
				// background becomes the second layer, so child order decides which one is picked.
				UIWidget[] tempUIWidgets = GetComponentsInChildren<UIWidget>(true);

				for(int i = 0; i < tempUIWidgets.Length; i++)
				{
					if(tempUIWidgets[i] != foregroundWidget && tempUIWidgets[i] != backgroundWidget)
					{
						_foregroundWidget2 = tempUIWidgets[i];
						break;
					}
				}
				// Set even when nothing matched, so a null result is cached and the search runs
				// only once.
				_foregroundWidget2CheckDirty = true;
			}
			return _foregroundWidget2;
		}
	}

	private bool _foregroundSprite2CheckDirty;
	private UISprite _foregroundSprite2;
	public UISprite foregroundSprite2
	{
		get
		{
			if(!_foregroundSprite2CheckDirty)
			{
				_foregroundSprite2 = foregroundWidget2 as UISprite;

				_foregroundSprite2CheckDirty = true;
			}
			return _foregroundSprite2;
		}
	}


	private bool _foregroundSpriteCheckDirty;
	private UISprite _foregroundSprite;
	public UISprite foregroundSprite
	{
		get
		{
			if(!_foregroundSpriteCheckDirty)
			{
				_foregroundSprite = foregroundWidget as UISprite;

				_foregroundSpriteCheckDirty = true;
			}
			return _foregroundSprite;
		}
	}

	public override float value
	{
		get
		{
			return base.value;
		}
		set
		{
			base.value = value;
		}
	}

	private float _value2 = -1.0f;
	protected float value2
	{
		get
		{
			return _value2;
		}
		set
		{
			_value2 = value;
		
			if(isHorizontal)
			{
				// Horizontal
				if(foregroundSprite2 != null && foregroundSprite2.type == UIBasicSprite.Type.Filled)
				{
					foregroundSprite2.fillDirection = UIBasicSprite.FillDirection.Horizontal;
					foregroundSprite2.invert = isInverted;
					foregroundSprite2.fillAmount = value;
				}
				else
				{
					// The region is (xMin, yMin, xMax, yMax) in 0–1: 0.3 gives (0,0,0.3,1), or
					// (0.7,0,1,1) when inverted.
					foregroundWidget2.drawRegion = (isInverted) ? new Vector4(1f - value, 0f, 1f, 1f) : new Vector4(0f, 0f, value, 1f);
				}
			}
			else
			{
				// Vertical
				if(foregroundSprite2 != null && foregroundSprite2.type == UIBasicSprite.Type.Filled)
				{
					foregroundSprite2.fillDirection = UIBasicSprite.FillDirection.Vertical;
					foregroundSprite2.invert = isInverted;
					foregroundSprite2.fillAmount = value;
				}
				else
				{
					foregroundWidget2.drawRegion = (isInverted) ? new Vector4(0f, 1f - value, 1f, 1f) : new Vector4(0f, 0f, 1f, value);
				}
			}
		}
	}

	// in seconds
	private float _preAdjustmentDelay = 0.2f;
	public float preAdjustmentDelay
	{
		get
		{
			return _preAdjustmentDelay;
		}
		set
		{
			_preAdjustmentDelay = value;
		}
	}

	// in seconds
	[SerializeField]
	private float _foregroundAdjustmentDuration = 0.55f;
	public float foregroundAdjustmentDuration
	{
		get
		{
			return _foregroundAdjustmentDuration;
		}
		set
		{
			_foregroundAdjustmentDuration = value;
		}
	}

#endregion
	private float _preAdjustmentCurrentTime = 0.0f;
	private float _foregroundAdjustmentCurrentTime = 0.0f;

	private bool _valueDirty;
	private bool _isValue1Animation;
	/// <summary>
	/// Last target given to SetValue, starting at 0.
	/// </summary>
	private float _trueValue;

	public void SetValue(float val)
	{
		SetValue(val, true);
	}

	public void SetValue(float val, bool animated)
	{
		if(animated)
		{
			_valueDirty = true;
			_preAdjustmentCurrentTime = _foregroundAdjustmentCurrentTime = 0.0f;
			// A tie counts as a rise. For example, with _trueValue 0.8 and val 0.5, value drops to
			// 0.5 now and value2 trails down from 0.8 after the delay.
			_isValue1Animation = _trueValue <= val;

			if(!_isValue1Animation)
			{
				this.value = val;
			}
			else
			{
				this.value2 = val;
			}
		}
		else
		{
			this.value = val;
			this.value2 = val;
		}
		_trueValue = val;
	}
}
