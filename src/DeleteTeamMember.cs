/*
 * Lets the player sell a troop by dragging its button onto a trash can. Each frame it tracks
 * whether the held button sits inside the can's collider, and on mouse release it asks for
 * confirmation unless the troop is the leader. The Yes and No handlers only record the choice; the
 * member is deleted once the popup reports it has closed.
 */
using UnityEngine;

public class DeleteTeamMember : MonoBehaviour 
{
	/// <summary>
	/// Static, so all instances share it. It is recomputed at the end of each Update, so the
	/// release check reads the value left by the previous frame.
	/// </summary>
	public static bool somethingToDelete;

	private bool willDelete;
	private Collider trashCanCollider;


	void Start()
	{
		trashCanCollider = GetComponent<Collider>();
	}

	void Update()
	{
		if(Input.GetMouseButtonUp(0))
		{
			if(somethingToDelete)
			{
				Debug.LogError("DELETING " + TeamManager.instance.lastSelectedMember.cdata.userName);

				if(CheckIfCanDelete())
				{
					AudioManager.instance.play_sfx("Audio/SFX2.0/Delete Character", Vector3.zero, 1f);
					// The price shown is 1000 per level, formatted as currency with no decimals.
					GenericPopupManager.instance.ShowConfirmDeleteTroopPopup("Are you sure you want to sell\n" + TeamManager.instance.lastSelectedMember.cdata.userName + " for " + (1000 * TeamManager.instance.lastSelectedMember.cdata.level).ToString("c0") + "?", OnClickMoveToTrashCanYes, OnClickMoveToTrashCanNo, OnDeletePopupClosed, 0.1f);
				}

			}
		}


		if(TeamManager.instance.buttonHeld != null)
		{
			if(trashCanCollider.bounds.Contains(TeamManager.instance.buttonHeld.transform.position))
			{
				somethingToDelete = true;
				return;
			}


		}

		somethingToDelete = false;

		
	}

	public void OnClickMoveToTrashCanYes()
	{
		willDelete = true;
		
		GenericPopupManager.instance.HidePopup();
	}
	
	public void OnClickMoveToTrashCanNo()
	{
		// Snaps the dragged member back to its default position. This is also the OK callback of
		// the leader error popup.
		TeamManager.instance.lastSelectedMember.transform.position = TeamManager.instance.lastSelectedMember.defaultPos;
		willDelete = false;
		
		GenericPopupManager.instance.HidePopup();
	}
	

	public void OnDeletePopupClosed()
	{
		if(willDelete)
		{
			TeamManager.instance.DeleteMember();
			willDelete = false;
		}

		somethingToDelete = false;
	}

	bool CheckIfCanDelete()
	{
		//CHECK IF LEADER
		if(PlayerDataController.instance.GetMember(0) == TeamManager.instance.lastSelectedMember.cdata)
		{
			Debug.LogError("YOU CANNOT DELETE THE LEADER");
						
			GenericPopupManager.instance.ShowGenericOKPopup("ERROR", "YOU CANNOT EXPEL THE CLAN LEADER", Color.red, OnClickMoveToTrashCanNo, 0.1f);

			return false;
		}


		return true;
	}

	public void OnClickTrash()
	{
		GenericPopupManager.instance.ShowGenericOKPopup("EXPEL TROOP", "Drag troop icon to trash to expel member", Color.yellow, 0.1f);
		
	}
	
}
