/*
 * Drives one stat row of an upgrade screen. Awake looks up the slider, indicator and label
 * children by name. Each property setter stores its value and at once rewrites the matching label.
 * The two partition setters also animate the slider to current over max, so whichever is set last
 * fixes the shown fraction. The Set methods only forward to the properties, so both paths update
 * the display the same way.
 */
using UnityEngine;

public class StatsUpgradeElement : MonoBehaviour
{
	public CharacterData.StatType type;

	FilledSpriteControllerLeftAlign _bar;
	UISliderController _slider;
	public UISliderController slider { get { return _slider; } }

	float _maxPartition = -1f;
	float _currentPartition;
	UILabel _currentPartitionLabel;
	UILabel _maxPartitionLabel;

	float _price = -1f;
	UILabel _priceLabel;

	float _currentStats = -1f;
	UILabel _currentStatsLabel;

	float _statsAdded = -1f;
	UILabel _statsAddedLabel;

	public float currentPartition
	{
		get{ return _currentPartition; }
		set
		{
			_currentPartition = value;
			_currentPartitionLabel.text = "" + _currentPartition;

			// Animates from the slider's present value to the new fraction over 0.3; for example,
			// 3 of 5 partitions moves the slider to 0.6.
			_slider.SetValue(_currentPartition / _maxPartition, true,  _slider.GetValue(), 0.3f);
		}
	}

	public float maxPartition
	{
		get{ return _maxPartition; }
		set
		{
			_maxPartition = value;
			_maxPartitionLabel.text = "/" + _maxPartition;

			// Passes -1 as the start value instead of the slider's current value, unlike the
			// currentPartition setter.
			_slider.SetValue(_currentPartition / _maxPartition, true, -1, 0.3f);
		}
	}

	public float price
	{
		get{ return _price; }
		set
		{
			_price = value;
			// The "#" format drops the fraction and shows an empty string for zero; for example,
			// 120.4 shows "120".
			_priceLabel.text = _price.ToString("#");
		}
	}

	public float currentStats
	{
		get{ return _currentStats; }
		set
		{
			_currentStats = value;
			_currentStatsLabel.text = Mathf.Round(_currentStats).ToString("#");
		}
	}

	public float statsAdded
	{
		get{ return _statsAdded; }
		set
		{
			_statsAdded = value;
			_statsAddedLabel.text = "+" + _statsAdded.ToString("#");
		}
	}

	void Awake()
	{
		Initilialize();
	}

	public void Initilialize()
	{
		// Child names must match the hierarchy exactly, and Price is looked up under
		// UpgradeButton.
		_slider = transform.FindChild("StatSlider").GetComponent<UISliderController>();
		_bar = transform.FindChild("Indicator").GetComponent<FilledSpriteControllerLeftAlign>();


		_currentStatsLabel = transform.FindChild("CurrentStats").GetComponent<UILabel>();
		_currentPartitionLabel = transform.FindChild("CurrentPartition").GetComponent<UILabel>();
		_maxPartitionLabel = transform.FindChild("MaxPartition").GetComponent<UILabel>();
		_statsAddedLabel = transform.FindChild("StatsAdded").GetComponent<UILabel>();
		_priceLabel = transform.FindChild("UpgradeButton/Price").GetComponent<UILabel>();
	}

	public void SetCurrentPartition(float currentPartition)
	{
		this.currentPartition = currentPartition;
	}

	public void SetMaxPartition(float maxPartition)
	{
		this.maxPartition = maxPartition;
	}

	public void SetCurrentStats(float currentStats)
	{
		this.currentStats = currentStats;
	}

	public void SetStatsAdded(float statsAdded)
	{
		this.statsAdded = statsAdded;
	}

	public void SetPrice(float price)
	{
		this.price = price;
	}
}
