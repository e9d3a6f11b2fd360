using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fight club screen: three fights to pick from, the unpicked ones shaded, and the notice that
/// tapping the fight panel opens until the player ticks "don't show again" and agrees. That choice
/// is saved.
/// </summary>
public class FightClubManager : MonoBehaviour {

	const string SHOW_NOTICE = "FightClubShowNotice";

	public static FightClubManager instance;

	public List<UIWidget> fightButtons = new List<UIWidget>();
	public GameObject notice;
	/// <summary>
	/// The tick of the "don't show again" box, shown while the pending choice hides the notice.
	/// </summary>
	public GameObject checkMark;

	[System.NonSerialized] public int selectedButtonIndex = -1;
	/// <summary>
	/// The choice being made on the open notice; Agree makes it showNotice.
	/// </summary>
	[System.NonSerialized] public bool showNoticeTempValue;

	public bool showNotice {
		get { return SaveData.instance.GetBool(SHOW_NOTICE, true); }
		set { SaveData.instance.SetBool(SHOW_NOTICE, value); }
	}

	void Awake() {
		if (instance == null) {
			instance = this;
		}
		showNoticeTempValue = showNotice;
	}

	void Update() {
		checkMark.SetActive(!showNoticeTempValue);
	}

	public void ShadeUnselectedButtons() {
		for (int i = 0; i < fightButtons.Count; i++) {
			fightButtons[i].color = i == selectedButtonIndex ? Color.white : Color.gray;
		}
	}
}
