/*
 * Holds one lineup position and shows the stats of the character seated in it. Assigning
 * charButton refreshes the labels from that button's CharacterData, or fills them with
 * placeholders when set to null, so the buttons only need to set the property. Each frame, a mouse
 * release with the seated button's position outside this slot's collider bounds sends the button
 * back out of the lineup.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditTeamSlot : MonoBehaviour
{
	private EditTeamButton _charButton;
	public EditTeamButton charButton
	{
		get{
			return _charButton;
		}
		set{
			_charButton = value;
			if(_charButton != null){
				UpdateStatsDisplay(_charButton.cdata);
			}else{
				ResetStatsDisplay();
			}
		}
	}
	
	public GameObject vacantIndicator, occupiedIndicator;
	
	
	[SerializeField]
	private UILabel name;
	
	[SerializeField]
	private List<UISlider> stats = new List<UISlider>();
	
	[SerializeField]
	private List<UILabel> baseStats = new List<UILabel>();
	
	[SerializeField]
	private List<UILabel> upgradeStats = new List<UILabel>();

	

	void Update ()
	{
		if (charButton != null)
		{
			if (Input.GetMouseButtonUp(0))
			{
				if (!GetComponent<Collider>().bounds.Contains(charButton.transform.position))
				{
					charButton.RemoveFromLineUp(this);
				}
			}
		}
	}
	
	public void UpdateStatsDisplay(CharacterData cData){
		// Only stats is checked, but indices 0 to 5 of baseStats and upgradeStats are written too,
		// so each of those lists needs six entries.
		if(stats.Count != 6){
			Debug.LogError("Missing reference on stats!");
			return;
		}
		
		name.text = cData.userName;
		
		// Mathf.RoundToInt sends halves to the even neighbour, so 12.5 shows as 12 and 13.5 as 14.
		baseStats[0].text = Mathf.RoundToInt(cData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Attack)).ToString();
		baseStats[1].text = Mathf.RoundToInt(cData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Defence)).ToString();
		baseStats[2].text = Mathf.RoundToInt(cData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Health)).ToString();
		baseStats[3].text = Mathf.RoundToInt(cData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Stamina)).ToString();
		baseStats[4].text = Mathf.RoundToInt(cData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Loyalty)).ToString();
		baseStats[5].text = Mathf.RoundToInt(cData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Bravery)).ToString();
		
		// Upgrade values carry a plus sign, so 3.6 shows as +4 and 0 as +0.
		upgradeStats[0].text = "+" + Mathf.RoundToInt(cData.GetComputedUpgradeStat(CharacterData.StatType.Attack));
		upgradeStats[1].text = "+" + Mathf.RoundToInt(cData.GetComputedUpgradeStat(CharacterData.StatType.Defence));
		upgradeStats[2].text = "+" + Mathf.RoundToInt(cData.GetComputedUpgradeStat(CharacterData.StatType.Health));
		upgradeStats[3].text = "+" + Mathf.RoundToInt(cData.GetComputedUpgradeStat(CharacterData.StatType.Stamina));
		upgradeStats[4].text = "+" + Mathf.RoundToInt(cData.GetComputedUpgradeStat(CharacterData.StatType.Loyalty));
		upgradeStats[5].text = "+" + Mathf.RoundToInt(cData.GetComputedUpgradeStat(CharacterData.StatType.Bravery));
	}
	
	public void ResetStatsDisplay(){
		if(stats.Count != 6){
			Debug.LogError("Missing reference on stats!");
			return;
		}
		
		name.text = "???";
		
		for (int i = 0; i < baseStats.Count; i++) {
			baseStats[i].text = "???";
		}
		for (int i = 0; i < upgradeStats.Count; i++) {
			upgradeStats[i].text = string.Empty;
		}
	}

	/// <summary>
	/// Each of these writes one entry of stats directly, with no count check.
	/// </summary>
	void AnimateSlider0 (float amount) {
		stats[0].value = amount;
	}
	
	void AnimateSlider1 (float amount) {
		stats[1].value = amount;
	}
	
	void AnimateSlider2 (float amount) {
		stats[2].value = amount;
	}
	
	void AnimateSlider3 (float amount) {
		stats[3].value = amount;
	}
	
	void AnimateSlider4 (float amount) {
		stats[4].value = amount;
	}
	
	void AnimateSlider5 (float amount) {
		stats[5].value = amount;
	}
}
