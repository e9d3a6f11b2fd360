/*
 * Shows one bench member with icon, name, health, stamina and a switch cooldown. While the member
 * is off the field, Update restores health and stamina up to a cap and counts the cooldown up. A
 * click asks the parent TeamMemberSwitchController to switch this member in. Becoming the field
 * member hides the icon, and leaving the field shows it again and restarts the cooldown.
 */
using UnityEngine;

public class TeamMemberIcon : MonoBehaviour {

	const string ICON_PATH = "Sprites/UI3.0/LifeDisplayAvatars/avatar_";
	const string ICON_PATH_MINION = "Sprites/UI3.0/LifeDisplayAvatars/Minions/minion_";
	const float DEFAULT_CD = 20f;

	public CPController playerController;

	[SerializeField]
	private UI2DSprite memberIcon;
	[SerializeField]
	private UILabel memberName;
	[SerializeField]
	private CUISlider healthSlider;
	[SerializeField]
	private CUISlider staminaSlider;
	[SerializeField]
	private UISlider cooldownSlider;
	public UILabel cooldownLabel{get{return _cooldownLabel ?? (_cooldownLabel = transform.Find("CooldownLabel").GetComponent<UILabel>());}}
	[SerializeField]
	private UILabel _cooldownLabel;

	private TeamMemberSwitchController _teamMemberSwitchController;

	private bool _isFieldActive;
	public bool isFieldActive{get{return _isFieldActive;}}

	/// <summary>
	/// Starting at the full cooldown lets a member be switched in right away; only leaving the
	/// field resets it to zero.
	/// </summary>
	private float _currentTime = DEFAULT_CD;
	public float coolDown{get{return _coolDown;}}
	private float _coolDown = DEFAULT_CD;
	public float coolDownRatio{get{return _currentTime / coolDown;}}
	/// <summary>
	/// For example, 5 s after leaving the field the ratio is 0.25 and the slider shows 0.75.
	/// </summary>
	public bool onCoolDown{get{return _currentTime < coolDown;}}

	void Start(){
		_teamMemberSwitchController = transform.parent.GetComponent<TeamMemberSwitchController>();
		cooldownSlider.alpha=0.6f;
	}

	public void OnClick(){
		// Uses the guarded switch, so the controller's game-state checks can still refuse it.
		if(!onCoolDown)
			_teamMemberSwitchController.SwitchMember(this);
	}

	public void SetMemberName(string name){
		memberName.text = name;
	}
	public void SetIcon(CharacterData cdata){
		string modelName = CharacterListingData.instance.GetCharacterModelName(cdata);
		if (modelName.Contains("Minion")) {
			// Minion icons are picked by slot clamped to 1 to 12, so index 0 loads minion_01.
			int index = Mathf.Clamp(cdata.index + 1, 1, 12);
			memberIcon.sprite2D = Resources.Load<Sprite>(ICON_PATH_MINION + index.ToString("00"));
		} else {
			memberIcon.sprite2D = Resources.Load<Sprite>(ICON_PATH + modelName);
		}
	}
	public Sprite GetIcon(){
		return memberIcon.sprite2D;
	}
	public void SetHealthSlider(float ratio){
		SetHealthSlider(ratio, true);
	}
	/// <summary>
	/// The one-argument overloads pass true, while recovery and switching pass false.
	/// </summary>
	public void SetHealthSlider(float ratio, bool withValue2){
		healthSlider.SetValue(ratio, withValue2);
	}
	public void SetStaminaSlider(float ratio){
		SetStaminaSlider(ratio, true);
	}
	public void SetStaminaSlider(float ratio, bool withValue2){
		staminaSlider.SetValue(ratio, withValue2);
	}

	public void RecoverHealthUpdate(float val){
		float restingCapRatio = 0.75f;
		// Recovery runs only while the ratio is below 0.75. Above that ratio nothing is added.
		if(playerController.currentHealthRatio < restingCapRatio){
			playerController.AddHealthRestingUpdate(val);
			SetHealthSlider(playerController.currentHealthRatio, false);
		}
	}
	public void RecoverStaminaUpdate(float val){
		float restingCapRatio = 0.75f;
		if(playerController.currentStaminaRatio < restingCapRatio){
			playerController.AddStaminaRestingUpdate(val);
			SetStaminaSlider(playerController.currentStaminaRatio, false);
			return;
		}
	}

	public void SetMemberAsActivePlayer(bool flag){
		_isFieldActive = flag;

		// Hiding the field member's icon also stops its Update.
		gameObject.SetActive(!flag);

		StaticUtilities.SetGameObjectActive(cooldownLabel, !flag);

		if(!flag)
			_currentTime = 0f;
	}

	void Update(){
		if(!isFieldActive){

			// 0.0025 a frame at 60 fps, scaled by the frame time: 0.15 of the maximum a second.
			RecoverHealthUpdate(0.15f * Time.deltaTime);
			RecoverStaminaUpdate(0.15f * Time.deltaTime);

			if(onCoolDown){
				cooldownSlider.value = (1f - coolDownRatio);
				_currentTime = Mathf.Min(_currentTime + Time.deltaTime, coolDown);

				// Shows whole seconds left, rounded down, so 5.3 s in shows 14. The label is
				// hidden once the cooldown ends.
				cooldownLabel.text = string.Format("{0}", Mathf.Floor(coolDown - _currentTime));
				if(!onCoolDown)
					StaticUtilities.SetGameObjectActive(cooldownLabel, false);
			}
		}
	}
}
