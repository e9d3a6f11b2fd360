/*
 * Runs the edit-team screen: it builds a button per team member into 18 row slots, places active
 * members into lineup slots, lets the player drag non-leader buttons onto those slots, shows the
 * selected member's stats, and writes the lineup back to PlayerDataController as
 * kActiveTeamMembers. Start collects the row slots and runs the first Reload at the end of the
 * frame. Reload clears everything, instantiates fresh buttons from a template and, a frame later,
 * adds the active ones to lineup slots in order. Save and DeleteMember set hasBeenModified so the
 * next OnEnable rebuilds, and OnDisable always saves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TeamManager : MonoBehaviour {

	/// <summary>
	/// Highest minion icon number; minion icons are numbered 1 to 12.
	/// </summary>
	private const int MINION_IMG_INDEX_COUNT = 12;
	private const int LEADER_IMG_INDEX_COUNT = 10;


	/// <summary>
	/// Set by the first TeamManager whose Start runs; later ones leave it unchanged.
	/// </summary>
	public static TeamManager instance;
	private PlayerDataController _pdataController;
	protected PlayerDataController pdataController { get { return _pdataController ?? (_pdataController = PlayerDataController.instance); } }

	private CharacterListingData _cListingData;
	public CharacterListingData cListingData {get { return _cListingData ?? (_cListingData = CharacterListingData.instance);}}

	public List<EditTeamSlot> slots = new List<EditTeamSlot>();

	public List<EditTeamButton> currentLineup = new List<EditTeamButton>();
	/// <summary>
	/// Row slot transforms, row1's nine first (indices 0–8) then row2's (9–17); member i is placed
	/// in rowSlots[i].
	/// </summary>
	private List<Transform> rowSlots = new List<Transform>();

	public Transform row1;
	public Transform row2;

	public EditTeamButton buttonHeld;
	public Camera uiCam;

	public GameObject selectedCharIndicator;
	public GameObject selectedCharIndicator2;

	public List<UISlider> selectedCharacterStats = new List<UISlider>();
	public List<UILabel> selectedCharBaseStats = new List<UILabel>();
	public List<UILabel> selectedCharUpgradeStats = new List<UILabel>();

	public UILabel selectedCharName;
	public GameObject templateCharacter;

	/// <summary>
	/// Indexed by active-member position, so entry i is placed into lineup slot i on reload;
	/// members that are not active get no entry.
	/// </summary>
	private EditTeamButton[] _teamButtons;

	public UIButton backButton;
	public UIButton saveButton;
	public GameObject newTroopsButton;

	/// <summary>
	/// The member whose stats are shown and whom DeleteMember removes; StatsUpgradeController also
	/// reads it while edit team is active.
	/// </summary>
	[HideInInspector]
	public EditTeamButton lastSelectedMember;
	/// <summary>
	/// Set after a save or delete so the next OnEnable rebuilds the screen from player data.
	/// </summary>
	[HideInInspector]
	public bool hasBeenModified = false;
	[HideInInspector]
	public bool hasBeenSaved = false;

	private IEnumerator Start()
	{
		if(instance == null)
		{
			instance = this;
		}

		for(int x=0;x<9;x++)
		{
			// Slots are found by child name "1" to "9" under each row.
			rowSlots.Add(row1.Find((x+1).ToString()));
		}

		for(int x=0;x<9;x++)
		{
			rowSlots.Add(row2.Find((x+1).ToString()));
		}

		yield return new WaitForEndOfFrame();

		Reload();
	}

	void OnEnable()
	{
		// Multi-touch is switched off while this screen is enabled and switched back on in
		// OnDisable.
		Input.multiTouchEnabled = false;
		if(hasBeenModified)
		{
			Reload();
			hasBeenModified = false;
		}

		// The new-troops button appears only when there are reserve members.
		newTroopsButton.SetActive(pdataController.GetReserveMembersCount > 0);

	}


	void OnDisable()
	{
		Input.multiTouchEnabled = true;
		// Saves on every disable; Save itself skips writing an empty lineup.
		Save();
	}

	/// <summary>
	/// Loads the characters.
	/// 
	/// team members are currently limited to 9 per row
	/// </summary>
	public void LoadCharacters()
	{
		// The array is sized by the active-member count while the loop covers every team member,
		// because only active members are stored in it.
		_teamButtons = new EditTeamButton[pdataController.GetActiveMembersCount];

		int i,members = pdataController.GetTeamMembersCount;

		for(i=0;i<members;i++)
		{
			CharacterData cData = pdataController.GetMember(i);
			GameObject inst = InitializeCharacterValues(cData);

			// Member i goes into row slot i, so the template copy is parented under that slot at
			// its origin with unit scale.
			inst.transform.parent = rowSlots[i];
			inst.transform.localPosition = Vector3.zero;
			inst.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Initializes the character values.
	/// </summary>
	/// <returns>The character values.</returns>
	/// <param name="cData">CData.</param>
	GameObject InitializeCharacterValues(CharacterData cData)
	{
		GameObject instGO = Instantiate(templateCharacter);
		// The button sits on a child of the template copy, which is why other code reaches it with
		// GetChild(0).GetChild(0) from a row slot.
		EditTeamButton etb = instGO.GetComponentInChildren<EditTeamButton>();

		// The button is stored at the member's active position so Reload can pair it with the
		// lineup slot of the same index.
		if(pdataController.IsActiveMember(cData))
			_teamButtons[pdataController.IndexOfActiveMember(cData)] = etb;

		etb.cdata = cData;

		string modelName = CharacterListingData.instance.GetCharacterModelName(cData);
		instGO.name = modelName;

		Transform smallIcon = instGO.transform.FindChild("SmallIcon");
		Transform largeIcon = instGO.transform.FindChild("LargeIcon");
		Transform disabled =  instGO.transform.FindChild("SmallIcon_Disabled");
		Transform lbl_SmallIcon = instGO.transform.FindChild("SmallIcon/Level Label");
		Transform lbl_largeIcon = instGO.transform.FindChild("LargeIcon/Level Label");
		Transform lbl_disabled =  instGO.transform.FindChild("SmallIcon_Disabled/Level Label");

		UILabel smallIconLevelLabel = lbl_SmallIcon.GetComponent<UILabel>();

		string levelText ="LEVEL " + cData.level.ToString();
		lbl_largeIcon.GetComponent<UILabel>().text = levelText;
		lbl_disabled.GetComponent<UILabel>().text = levelText;
		smallIconLevelLabel.text = levelText;

		if(!modelName.Contains("Minion"))
		{
			// Non-minion icons are loaded by model name; the disabled icon reuses the small
			// sprite.
			smallIcon.GetComponent<UI2DSprite>().sprite2D = Resources.Load<Sprite>("Sprites/UI3.0/EditTeam/avatar_" + modelName);
			disabled.GetComponent<UI2DSprite>().sprite2D = smallIcon.GetComponent<UI2DSprite>().sprite2D;
			largeIcon.GetComponent<UI2DSprite>().sprite2D = Resources.Load<Sprite>("Sprites/UI3.0/EditTeam/avatar_" + modelName + "_L");
		}
		else
		{
			// Icon number is cData.index + 1 clamped to 1–12 and written with two digits, e.g.
			// index 0 gives "01" and index 20 gives "12".
			int index = Mathf.Clamp(cData.index + 1, 1, MINION_IMG_INDEX_COUNT);

			// Even icon numbers are mirrored. Each label's own X flip cancels its parent's flip so
			// the text reads normally, and negating its local x keeps it on the same screen side.
			bool isMirrored = index % 2 == 0;
			smallIcon.localScale = new Vector3(isMirrored ? -1 : 1, 1, 1);
			lbl_SmallIcon.localScale = new Vector3(isMirrored ? -1 : 1, 1, 1);
			Vector3 labelPosition = lbl_SmallIcon.localPosition;
			labelPosition.x *= isMirrored ? -1 : 1;
			lbl_SmallIcon.localPosition = labelPosition;

			disabled.localScale = new Vector3(isMirrored ? -1 : 1, 1, 1);
			lbl_disabled.localScale = new Vector3(isMirrored ? -1 : 1, 1, 1);
			labelPosition = lbl_disabled.localPosition;
			labelPosition.x *= isMirrored ? -1 : 1;
			lbl_disabled.localPosition = labelPosition;


			largeIcon.localScale = new Vector3(isMirrored ? -1 : 1, 1, 1);
			lbl_largeIcon.localScale = new Vector3(isMirrored ? -1 : 1, 1, 1);
			labelPosition = lbl_largeIcon.localPosition;
			labelPosition.x *= isMirrored ? -1 : 1;
			lbl_largeIcon.localPosition = labelPosition;



			smallIcon.GetComponent<UI2DSprite>()
				.sprite2D = Resources.Load<Sprite>("Sprites/UI3.0/EditTeam/Minion/minion_small_" + index.ToString("00"));

			disabled.GetComponent<UI2DSprite>()
				.sprite2D = Resources.Load<Sprite>("Sprites/UI3.0/EditTeam/Minion/minion_small_gray/minion_small_" + index.ToString("00"));

			largeIcon.GetComponent<UI2DSprite>()
				.sprite2D = Resources.Load<Sprite>("Sprites/UI3.0/EditTeam/Minion/minion_big_" + index.ToString("00"));
		}

		return instGO;
	}

	/// <summary>
	/// Clears the slots.
	/// </summary>
	void ClearSlots()
	{
		// The indicators are moved under Row1 before the slot contents are destroyed, so they
		// cannot go down with a member button they were parented under.
		selectedCharIndicator.transform.parent = base.transform.Find("Row1");
		selectedCharIndicator2.transform.parent = base.transform.Find("Row1");

		for(int x=0;x<rowSlots.Count;x++)
		{
			if(rowSlots[x].childCount>0)
				Destroy(rowSlots[x].GetChild(0).gameObject);
		}

		for(int x = 0; x < slots.Count; x++)
		{
			// Every lineup slot is reset to vacant with no button.
			slots[x].charButton = null;
			slots[x].occupiedIndicator.SetActive(false);
			slots[x].vacantIndicator.SetActive(true);
		}
	}

	public void Reload()
	{
		StartCoroutine(ReloadCoroutine());
	}

	private IEnumerator ReloadCoroutine()
	{
		// Old buttons are cleared, new ones built and existing lineup entries re-added before the
		// frame wait; active buttons are assigned to slots only after it.
		ClearSlots();
		LoadCharacters();
		InitializeLineup();
		yield return new WaitForEndOfFrame();

		for(int i = 0; i < _teamButtons.Length; i++)
		{
			// Active members beyond the number of lineup slots are not placed.
			if(i >= slots.Count) break;
			_teamButtons[i].slot = slots[i];
			_teamButtons[i].AddToLineup();
		}
		yield return new WaitForEndOfFrame();
		// The first row slot's button becomes the selection, and the indicators are moved to that
		// slot.
		lastSelectedMember = rowSlots[0].GetChild(0).GetChild(0).GetComponent<EditTeamButton>();
		UpdateStatsDisplay(lastSelectedMember.cdata);

		//move indicator to first item
		selectedCharIndicator.transform.parent = base.transform.Find("Row1");
		selectedCharIndicator2.transform.parent = base.transform.Find("Row1");
		selectedCharIndicator.transform.localScale = Vector3.one;
		selectedCharIndicator2.transform.localScale = Vector3.one;
		selectedCharIndicator.transform.localPosition = rowSlots[0].localPosition;
		selectedCharIndicator2.transform.localPosition = rowSlots[0].localPosition;

		hasBeenModified = false;
	}

	void Update()
	{

		// Only non-leader buttons can be dragged; the held button follows the pointer through the
		// UI camera.
		if(buttonHeld != null && !buttonHeld.isLeader)
		{
			buttonHeld.transform.position = uiCam.ScreenToWorldPoint(Input.mousePosition);

			if(Input.GetMouseButtonUp(0))
			{
				// On release the first slot whose collider bounds contain the pointer wins; each
				// miss before that leaves slot null, so no hit means no slot.
				for(int i = 0; i < slots.Count; i++)
				{
					if(slots[i].GetComponent<Collider>().bounds.Contains(uiCam.ScreenToWorldPoint(Input.mousePosition)))
					{
						buttonHeld.slot = slots[i];
						break;
					}
					else
						buttonHeld.slot = null;

				}
				if(buttonHeld.slot != null)
				{
					buttonHeld.AddToLineup();
				}
				else if(!DeleteTeamMember.somethingToDelete)
				{
					buttonHeld.transform.position = buttonHeld.defaultPos;
				}
				// Whatever was just dropped becomes the selected member.
				lastSelectedMember = buttonHeld;
				buttonHeld = null;
			}
		}
	}

	public void InitializeLineup()
	{
		for(int i = 0; i < currentLineup.Count; i++)
		{
			if(slots[i] != null)
			{
				// Only buttons that already have a slot are re-added, each to the slot matching
				// its position in currentLineup.
				if(currentLineup[i].slot != null)
				{
					currentLineup[i].slot = slots[i];
					currentLineup[i].AddToLineup();
				}
			}
		}
	}

	public void UpdateStatsDisplay(CharacterData cData)
	{
		selectedCharName.text = cData.userName;
		// Rows 0–5 follow the order Attack, Defence, Health, Stamina, Loyalty, Bravery; base
		// values are rounded, and upgrade values are rounded and prefixed with "+", e.g. 12.6
		// shows as "+13".
		selectedCharBaseStats[0].text = 
			Mathf.RoundToInt(cData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Attack)).ToString();

		selectedCharBaseStats[1].text = 
			Mathf.RoundToInt(cData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Defence)).ToString();

		selectedCharBaseStats[2].text = 
			Mathf.RoundToInt(cData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Health)).ToString();

		selectedCharBaseStats[3].text = 
			Mathf.RoundToInt(cData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Stamina)).ToString();

		selectedCharBaseStats[4].text = 
			Mathf.RoundToInt(cData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Loyalty)).ToString();

		selectedCharBaseStats[5].text = 
			Mathf.RoundToInt(cData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Bravery)).ToString();

		selectedCharUpgradeStats[0].text = 
			"+"+ Mathf.RoundToInt(cData.GetComputedUpgradeStat(CharacterData.StatType.Attack));

		selectedCharUpgradeStats[1].text = 
			"+"+ Mathf.RoundToInt(cData.GetComputedUpgradeStat(CharacterData.StatType.Defence));

		selectedCharUpgradeStats[2].text = 
			"+"+ Mathf.RoundToInt(cData.GetComputedUpgradeStat(CharacterData.StatType.Health));

		selectedCharUpgradeStats[3].text = 
			"+"+ Mathf.RoundToInt(cData.GetComputedUpgradeStat(CharacterData.StatType.Stamina));

		selectedCharUpgradeStats[4].text = 
			"+"+ Mathf.RoundToInt(cData.GetComputedUpgradeStat(CharacterData.StatType.Loyalty));

		selectedCharUpgradeStats[5].text = 
			"+"+ Mathf.RoundToInt(cData.GetComputedUpgradeStat(CharacterData.StatType.Bravery));

	}


	public void UpdateStatsDisplayC()
	{
		// Needs a held button; it shows the stats of the member being dragged.
		UpdateStatsDisplay(buttonHeld.cdata);
	}

	void AnimateSlider0(float amount)
	{
		// Each AnimateSlider method sets the slider at its own position, 0 to 5.
		selectedCharacterStats[0].value = amount;
	}

	void AnimateSlider1(float amount)
	{
		selectedCharacterStats[1].value = amount;
	}

	void AnimateSlider2(float amount)
	{
		selectedCharacterStats[2].value = amount;
	}

	void AnimateSlider3(float amount)
	{
		selectedCharacterStats[3].value = amount;
	}

	void AnimateSlider4(float amount)
	{
		selectedCharacterStats[4].value = amount;
	}

	void AnimateSlider5(float amount)
	{
		selectedCharacterStats[5].value = amount;
	}
	
	public void SaveChanges()
	{
		// Saves first, then shows the confirmation popup.
		Save();
		GenericPopupManager.instance.ShowPopupWithHeader("TROOPS SAVED", "your active members have been updated", Color.green,0.3f);
	}

	public void Save()
	{
		// Collects the uid of each occupied slot in slot order.
		List<string> kTeamMembers = new List<string>();

		for(int i = 0; i < slots.Count; i++)
		{
			if(slots[i].charButton != null)
			{
				kTeamMembers.Add(slots[i].charButton.cdata.uid);
			}

		}

		// An empty lineup never overwrites the saved one; the flags are set only when something is
		// written, so the next OnEnable reloads.
		if(kTeamMembers.Count > 0)
		{
			Debug.Log("Troops Saved");
			hasBeenSaved = true;
			hasBeenModified = true;
			pdataController.kActiveTeamMembers = kTeamMembers;
		}
		else
		{
			Debug.Log("Troops Empty,game not saved");
		}
	}

	/// <summary>
	/// Whethers the active members has been modified.
	/// </summary>
	/// <returns><c>true</c>, if active members has been modified, <c>false</c> otherwise.</returns>
	public bool ActiveMembersHasBeenModified()
	{
		//check if member count is the same
		//check if active members are different

		int count = 0;
		// Order is ignored: saved [a, b] with slots holding b then a gives false, while a
		// different member or count gives true.
		bool kActiveHasDifferentMembers = false;

		for(int i = 0; i < slots.Count; i++)
		{
			if(slots[i].charButton != null)
			{
				count += 1;

				if(!pdataController.kActiveTeamMembers.Contains(slots[i].charButton.cdata.uid))
					kActiveHasDifferentMembers = true;
			}

		}

		if(count != pdataController.kActiveTeamMembers.Count || kActiveHasDifferentMembers)
		{
			return true;
		}

		return false;
	}
	
	public void CheckSlots()
	{
		// The back button is enabled as soon as any slot is occupied, and disabled when all are
		// empty.
		for(int i = 0; i < slots.Count; i++)
		{
			if(slots[i].charButton != null)
			{
				backButton.isEnabled = true;
				return;
			}
		}
		backButton.isEnabled = false;
	}
	
	public void DeleteMember()
	{
		if(lastSelectedMember==null)
		{
			Debug.LogError("NOTHING SELECTED");
			GenericPopupManager.instance.ShowPopup("NOTHING SELECTED", OnClickDeletePopupOK,0.3f);
			return;
		}
		
		Debug.LogWarning("DELETING SELECTED MEMBER " + lastSelectedMember.cdata.userName);

		// Refunds 1000 cash per level (a level 5 member gives 5000), updates the header, then
		// removes the member's data.
		pdataController.cash += 1000 * lastSelectedMember.cdata.level;
		HeaderScript.instance.UpdateCash();
		pdataController.RemoveMember(lastSelectedMember.cdata);

		// Destroy takes effect later, so the deleted button can still be found in the loop below,
		// which is why it is skipped explicitly.
		Destroy(lastSelectedMember.transform.parent.gameObject);

		//move indicator to first remaining item
		for(int i=0;i<rowSlots.Count;i++)
		{
			if(rowSlots[i].childCount>0 && rowSlots[i].GetChild(0).GetChild(0).GetComponent<EditTeamButton>() != lastSelectedMember)
			{
				selectedCharIndicator.transform.parent = base.transform.Find("Row1");
				selectedCharIndicator2.transform.parent = base.transform.Find("Row1");
				selectedCharIndicator.transform.localScale = Vector3.one;
				selectedCharIndicator2.transform.localScale = Vector3.one;
				selectedCharIndicator.transform.localPosition = rowSlots[i].localPosition;
				selectedCharIndicator2.transform.localPosition = rowSlots[i].localPosition;

				lastSelectedMember = rowSlots[i].GetChild(0).GetChild(0).GetComponent<EditTeamButton>();
				UpdateStatsDisplay(lastSelectedMember.cdata);
				break;
			}
		}

		// Deleting counts as both a modification and a save, and the remaining lineup is written
		// straight away.
		hasBeenModified = true;
		hasBeenSaved = true;

		Save();
	}

	public void OnClickDeletePopupOK()
	{
		//move character back (DeleteMember also shows this popup when nothing is selected)
		if(lastSelectedMember != null)
		{
			// Puts the selected button back at its default position and re-adds it to its slot if
			// it has one.
			lastSelectedMember.transform.position = lastSelectedMember.defaultPos;

			if(lastSelectedMember.slot != null)
				lastSelectedMember.AddToLineup();
		}

		// The back button's state is rechecked before the popup closes.
		CheckSlots();
		GenericPopupManager.instance.HidePopup();
	}

	//returns true if the member is on the save slot selector
	private bool CheckIfInActiveSlot(EditTeamButton et)
	{
		// Only occupied slots are compared, so an empty lineup always gives false.
		for(int x=0;x<slots.Count;x++)
		{
			if(slots[x].charButton!=null)
				if(slots[x].charButton.Equals(et))
					return true;
		}

		return false;
	}
}
