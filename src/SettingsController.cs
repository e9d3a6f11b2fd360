/*
 * Shows and edits the music, sound, vibration and sensitivity settings. Each time the panel is
 * enabled, the values are copied from PlayerDataController into local fields and the on/off
 * objects. The toggle handlers change only those fields and visuals, and music and sound are also
 * applied to AudioManager at once. Back writes the values to PlayerDataController and then hides
 * the panel.
 */
using UnityEngine;

public class SettingsController : MonoBehaviour 
{
	public GameObject bgmOn;
	public GameObject bgmOff;
	public GameObject sfxOn;
	public GameObject sfxOff;
	public GameObject vibrationOn;
	public GameObject vibrationOff;
	
	public UISlider sensitivitySlider;
	public UILabel sensitivityLabel;
	
	const int SLIDER_STEPS = 5;
	
	
	
	bool isBGMOn;
	bool isSFXOn;
	bool isVibrationOn;
	int sensitivityValue;
	
	private PlayerDataController _pdataController;
	protected PlayerDataController pdataController { get { return _pdataController ?? (_pdataController = PlayerDataController.instance); } }
	
	void OnEnable()
	{
		LoadSettings();
	}
	
	public void LoadSettings()
	{	
		isBGMOn = pdataController.bgmState;
		isSFXOn = pdataController.sfxState;
		
		bgmOn.SetActive(isBGMOn);
		bgmOff.SetActive(!isBGMOn);
		
		sfxOn.SetActive(isSFXOn);
		sfxOff.SetActive(!isSFXOn);
		
		isVibrationOn = pdataController.vibrationState;
		vibrationOn.SetActive(isVibrationOn);
		vibrationOff.SetActive(!isVibrationOn);

		sensitivityValue = pdataController.sensitivity;
		// Maps sensitivity 1..5 onto the slider's 0..1 range; for example 3 gives (3 - 1) / 4 =
		// 0.5.
		sensitivitySlider.value = (sensitivityValue - 1) / 4.0f;
	}
	
	public void SaveSettings()
	{
		pdataController.bgmState = isBGMOn;
		pdataController.sfxState = isSFXOn;
		pdataController.vibrationState = isVibrationOn;
		pdataController.sensitivity = sensitivityValue;
	}
	
	/// <summary>
	/// Tapping the on object turns music off in the field, the visuals and AudioManager together;
	/// the stored value changes only in SaveSettings.
	/// </summary>
	public void OnClickBgmOn()
	{
		isBGMOn = false;
		bgmOn.SetActive(false);
		bgmOff.SetActive(true);
		AudioManager.instance.setBGMOn(false);
		
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1.0f);
	}
	
	public void OnClickBgmOff()
	{
		isBGMOn = true;
		bgmOn.SetActive(true);
		bgmOff.SetActive(false);
		AudioManager.instance.setBGMOn(true);
		
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1.0f);
	}
	
	public void OnClickSfxOn()
	{
		isSFXOn = false;
		sfxOn.SetActive(false);
		sfxOff.SetActive(true);
		AudioManager.instance.setSFXOn(false);
		
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1.0f);
	}
	
	public void OnClickSfxOff()
	{
		isSFXOn = true;
		sfxOn.SetActive(true);
		sfxOff.SetActive(false);
		AudioManager.instance.setSFXOn(true);
		

		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1.0f);
	}
	
	public void OnClickVibrationOn()
	{
		isVibrationOn = false;
		vibrationOn.SetActive(false);
		vibrationOff.SetActive(true);
		
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1.0f);
	}
	
	public void OnClickVibrationOff()
	{
		isVibrationOn = true;
		vibrationOn.SetActive(true);
		vibrationOff.SetActive(false);
		
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1.0f);
	}
	
	public void OnSensitivitySliderValueChange()
	{
		// Scales the slider to 0..5 and rounds up, so 0.5 gives ceil(2.5) = 3, matching the value
		// LoadSettings sets for 3. Only 0 gives 0, which the next line lifts to 1.
		sensitivityValue = Mathf.CeilToInt(sensitivitySlider.value * SLIDER_STEPS);
		sensitivityValue = sensitivityValue == 0 ? 1 : sensitivityValue;
		
		sensitivityLabel.text = sensitivityValue.ToString();
	}
	
	public void OnClickBack()
	{
		// Saving must come first: otherwise LoadSettings overwrites the local values with the
		// stored ones the next time the panel is enabled.
		SaveSettings();
		
		this.gameObject.SetActive(false);
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1.0f);
	}
}
