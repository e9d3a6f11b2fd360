/*
 * Builds one grid row for each reserve member at start, then handles recruiting and selling those
 * rows. Recruiting moves the member from the reserve into the team when there is room. Selling
 * asks for confirmation first and keeps the chosen row in troopToSell until the confirm callback
 * runs. Both paths destroy the row and reposition the grid a frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewTroopsManager : MonoBehaviour 
{
	public static NewTroopsManager instance;
	
	public GameObject newTroopPrefab;
	public UIGrid grid;
	
	private PlayerDataController _pDataController;
	protected PlayerDataController pDataController { get { return _pDataController ?? (_pDataController = PlayerDataController.instance); } }
	
	private NewTroop troopToSell;
	
	public int sellingPrice = 1000;
	
	void Start()
	{
		if (instance == null)
		{
			instance = this;
		}
		
		LoadNewTroops();
	}
	
	void LoadNewTroops()
	{
		for (int i=0; i< pDataController.GetReserveMembersCount; ++i)
		{
			CharacterData cdata = pDataController.GetReserveMember(i);
			// The model index becomes a 1-based number clamped to 1..12 and padded to two digits,
			// so index 0 loads minion_small_01 and index 15 loads minion_small_12.
			int index = Mathf.Clamp(cdata.index + 1, 1, 12);

			GameObject go = Instantiate(newTroopPrefab);
			NewTroop newTroop = go.GetComponent<NewTroop>();
			newTroop.cdata = cdata;
			go.name = CharacterListingData.instance.GetCharacterModelName(cdata.modelName);
			go.transform.parent = grid.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;

			Sprite sprite;
			// The object name set above picks the art: names containing Minion use the numbered
			// minion sprite, and others load an avatar named after the model.
			if (!go.name.Contains("Minion"))
			{
				sprite = Resources.Load<Sprite>("Sprites/UI3.0/EditTeam/avatar_"+ go.name);
			}
			else
			{
				sprite = Resources.Load<Sprite>("Sprites/UI3.0/EditTeam/Minion/minion_small_"+ index.ToString("00"));
			}
			newTroop.SetValues(cdata.userName, sprite);
		}
		grid.Reposition();
	}
	
	public void Recruit(NewTroop newTroop)
	{
		// With 18 or more team members the reserve is left untouched and only the explanation
		// popup appears.
		if (pDataController.GetTeamMembersCount >= 18){
			GenericPopupManager.instance.ShowNoAvailableSlotPopup("Please free up a slot\nbefore recruiting a new member", 0.1f);
			return;
		}
		
		AudioManager.instance.play_sfx("Audio/SFX2.0/New Recruit", Vector3.zero, 0.5f);
		
		pDataController.RemoveReserveMember(newTroop.cdata);
		pDataController.AddMember(newTroop.cdata);
		
		StartCoroutine(DestroyNewTroopCoroutine(newTroop));
		
		TeamManager.instance.hasBeenModified = true;
		
		GenericPopupManager.instance.ShowNewTroopRecruitedPopup(newTroop.cdata.userName, "joined your clan", 0.1f);
		grid.Reposition();
	}
	
	public void SellTroop(NewTroop newTroop)
	{
		// Stored here because the confirm callback takes no arguments; OnClickSellYes reads it.
		troopToSell = newTroop;
		GenericPopupManager.instance.ShowConfirmSellTroop("Are you sure you want to sell\n"+newTroop.cdata.userName+"?", OnClickSellYes, 0.1f);
	}
	
	public void OnClickSellYes()
	{
		AudioManager.instance.play_sfx("Audio/SFX2.0/Buy", Vector3.zero, 0.5f);
		
		pDataController.RemoveReserveMember(troopToSell.cdata);
		// Each sale adds the same flat sellingPrice, whichever troop is sold.
		pDataController.cash += sellingPrice;
		StartCoroutine(DestroyNewTroopCoroutine(troopToSell));
		
		HeaderScript.instance.UpdateCash();
		
		GenericPopupManager.instance.HidePopup();
	}
	
	IEnumerator DestroyNewTroopCoroutine(NewTroop newTroop)
	{
		// Destroy takes effect at the end of the frame, so Reposition waits until then to lay out
		// the grid without the removed row.
		Destroy(newTroop.gameObject);
		yield return new WaitForEndOfFrame();
		grid.Reposition();
	}
	
	public void OnClickReserveTroops()
	{
		GenericPopupManager.instance.ShowGenericOKPopup("RECRUIT OR SELL RESERVE TROOPS", "Recruit a troop to your clan or\nsell him for extra cash", Color.yellow, 0.1f);
	}
}
