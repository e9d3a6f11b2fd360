/*
 * Lets a character avatar be dragged into and out of team lineup slots. Pressing the button takes
 * it out of any slot it holds. It then marks the button on TeamManager as the held and
 * last-selected member and attaches the selection indicator to it. AddToLineup seats it in its
 * assigned slot, and RemoveFromLineUp sends it back to its starting position. Each move switches
 * the slot indicators, resizes the collider to the avatar now shown, and has TeamManager recheck
 * the slots and mark the team as modified.
 */
using UnityEngine;

public class EditTeamButton : MonoBehaviour
{
	public CharacterData cdata;
	public string charName;
	/// <summary>
	/// World position captured in Start; RemoveFromLineUp returns both avatars here.
	/// </summary>
	public Vector3 defaultPos;
	public UI2DSprite avatar, avatarL;
	public UIWidget avatarLevelLabel, avatarLLevelLabel;
	public EditTeamSlot slot;
	public bool isLeader;
	public int index;
	public BoxCollider boxCollider;
	
	
	void Start ()
	{
		defaultPos = transform.position;
		boxCollider = GetComponent<BoxCollider>();
	}
	
	void Update ()
	{
	}
		
	public void OnPress (bool isPressed)
	{
		if (isPressed)
		{
			AudioManager.instance.play_sfx("Audio/SFX2.0/Add Character", Vector3.zero, 1f);
			
			// Pressing a seated button empties its slot at once; it stays out unless AddToLineup
			// runs again.
			if (slot != null)
			{
				RemoveFromLineUp(slot);
			}
			
			TeamManager.instance.buttonHeld = this;
			TeamManager.instance.lastSelectedMember = this;
			TeamManager.instance.UpdateStatsDisplayC();
			if (!isLeader)
			{
				TeamManager.instance.selectedCharIndicator.gameObject.SetActive(true);
				TeamManager.instance.selectedCharIndicator2.gameObject.SetActive(false);
				TeamManager.instance.selectedCharIndicator.transform.parent = transform;
				TeamManager.instance.selectedCharIndicator.transform.localPosition = Vector2.zero;
				// Raised depths draw the dragged avatar and its level label above the others; the
				// release branch drops them back to 9 and 10.
				avatar.depth = 13;
				avatarLevelLabel.depth = 14;
			}
			else
			{
				TeamManager.instance.selectedCharIndicator.gameObject.SetActive(false);
				TeamManager.instance.selectedCharIndicator2.gameObject.SetActive(true);
				TeamManager.instance.selectedCharIndicator2.transform.parent = transform;
				TeamManager.instance.selectedCharIndicator2.transform.localPosition = Vector2.zero;
			}
		}
		else
		{
			AudioManager.instance.play_sfx("Audio/SFX2.0/Remove Character", Vector3.zero, 1f);
			
			//Depth
			avatar.depth = 9;
			avatarLevelLabel.depth = 10;
		}
	}
	
	public void AddToLineup ()
	{
		// An occupant other than this button is sent home first, which resets the slot's stats
		// display before this button's stats are shown.
		if(slot.charButton != null && slot.charButton != this){
			slot.charButton.RemoveFromLineUp(slot);
		}
		avatarL.transform.position = slot.transform.position;
		transform.position = slot.transform.position;
		avatar.depth = 9;
		avatarLevelLabel.depth = 10;
		avatarL.alpha = 1;
		avatarLLevelLabel.alpha = 1;
		slot.charButton = this;
		slot.occupiedIndicator.SetActive(true);
		slot.vacantIndicator.SetActive(false);
		
		boxCollider.size = avatarL.localSize;
		
		
		if(TeamManager.instance.selectedCharIndicator != null){
			TeamManager.instance.selectedCharIndicator.transform.parent = this.transform.parent;
			TeamManager.instance.selectedCharIndicator.transform.localPosition = Vector2.zero;
			TeamManager.instance.selectedCharIndicator.transform.localScale = Vector3.one;
		}
		TeamManager.instance.CheckSlots();
		TeamManager.instance.hasBeenModified = true;
	}
	
	/// <summary>
	/// vacatedSlot is passed in because the slot field is cleared here.
	/// </summary>
	public void RemoveFromLineUp (EditTeamSlot vacatedSlot)
	{
		avatarL.transform.position = defaultPos;
		transform.position = defaultPos;
		avatar.depth = 9;
		avatarL.alpha = 0;
		avatarLLevelLabel.alpha = 0;
		vacatedSlot.charButton = null;
		vacatedSlot.occupiedIndicator.SetActive(false);
		vacatedSlot.vacantIndicator.SetActive(true);
		slot = null;
		
		boxCollider.size = avatar.localSize;
		
		TeamManager.instance.CheckSlots();
		TeamManager.instance.hasBeenModified = true;
	}
}
