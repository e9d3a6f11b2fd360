/*
 * Adds a new clan member as the claimed reward. It picks one of three presets at random, builds
 * the character, gives it two random base stat upgrades and saves it. It then adds the member to
 * the player's roster, reloads the menu models and announces the new member's name.
 */
using UnityEngine;

public class DailyTroopReward : DailyReward 
{
	protected CharacterListingData characterListingData
	{
		get
		{
			return _characterListingData ?? (_characterListingData = CharacterListingData.instance);
		}
	}

	
	private CharacterListingData _characterListingData;
	
	public override void ApplyReward()
	{

		int randomPresets;
		// Random.value is drawn twice, so preset 12 comes up 25% of the time, and 13 and 14 each
		// come up 37.5% of the time (0.75 × 0.5).
		randomPresets = (Random.value < 0.25f)? 12:( (Random.value < 0.5f)? 13 : 14 );

		CharacterData newMember;

		if(randomPresets == 12)
		{
			string fname = NameListingData.instance.GetRandomNameFromGangIndex(12);

			newMember = characterListingData.CreateCharacter(randomPresets, PlayerDataController.instance.GetRandomUID(), fname);
		}
		else
		{
			string profileName = (randomPresets == 13)? "MotherRussia" : "Catwoman";

			// Random.Range with int bounds excludes the upper bound, so the minion count runs from
			// 1 to defaultMinionCount.
			newMember = CharacterListingData.instance.CreateRandomEnemyCharacter(profileName, 1, Random.Range(1, characterListingData.defaultMinionCount + 1), DBGender.Female);

		}
		
		CharacterListingData.instance.SetCharacterRandomBaseStatUpgrade(newMember);
		CharacterListingData.instance.SetCharacterRandomBaseStatUpgrade(newMember);
		
		newMember.autoSave = true;
		newMember.Save();

		PlayerDataController.instance.AddMember(newMember);

		MainMenuManager.instance.ReloadModels();
		
		GenericPopupManager.instance.ShowDailyRewardClaimPopup("DAY " + (drm.daysLoggedIn + 1), newMember.userName + " has joined your clan", "Continue playing daily to get more rewards", 0.1f);
	}
}
