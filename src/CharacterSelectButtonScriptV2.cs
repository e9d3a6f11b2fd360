/*
 * Character card that stores its GangID as the selected gang when clicked and asks
 * CharacterSelectManagerV2 to leave for the login screen. On start it polls each frame while its
 * Stats child is inactive, filling the stat sliders from CharacterListingData, then sets the team
 * name label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterSelectButtonScriptV2 : MonoBehaviour
{
	public Leader GangID;

	protected PlayerDataController pdataController { get { return _pdataController ?? (_pdataController = PlayerDataController.instance); } }

	private Transform	gStats;
	public UISlider[] playerStats;
    private PlayerDataController _pdataController;
	
	// Use this for initialization
	void Start ()
	{
        StartCoroutine(DelayCoroutine());
	}
	

	void OnClick()
	{
		AudioManager.instance.play_sfx("Audio/SFX/Beep", Vector3.zero, 1.0f);

		pdataController.gangIndex = (int)GangID;

		CharacterSelectManagerV2.instance.TransitionToLoginScreenCoroutine();
	}

	private IEnumerator DelayCoroutine(){
		gStats = transform.FindChild("Stats");
		// The loop runs only while Stats is inactive; the sliders are looked up and filled on each
		// of those frames.
		while (!gStats.gameObject.activeSelf) {
			yield return new WaitForEndOfFrame();
			playerStats = gStats.GetComponentsInChildren<UISlider>();
			if (playerStats.Length > 0) {
				CharacterData cdata = CharacterListingData.instance.GetCharacterByIndex((int)GangID);
				DisplayStats(cdata);
			}
		}


		transform.FindChild("Name").GetComponent<UILabel> ().text = NameListingData.instance.GetTeamName((int)GangID);
	}

	private void DisplayStats(CharacterData cdata)
	{
		DisplayStats(
			cdata.GetCurrentLevelStatRatio(CharacterData.StatType.Attack)
			,cdata.GetCurrentLevelStatRatio(CharacterData.StatType.Defence)
			,cdata.GetCurrentLevelStatRatio(CharacterData.StatType.Health)
			,cdata.GetCurrentLevelStatRatio(CharacterData.StatType.Stamina));
	}

	private void DisplayStats(float attack, float defense, float health, float stamina)
	{
		// Slider order is attack, defence, health, stamina, so at least four sliders are needed.
		playerStats[0].value = attack;
		playerStats[1].value = defense;
		playerStats[2].value = health;
		playerStats[3].value = stamina;
	}
}
