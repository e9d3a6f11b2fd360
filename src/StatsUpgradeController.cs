/*
 * Shows one character's name, level, glitch portrait and one upgrade row per stat, and lets the
 * player step through team members with left and right arrows. On enable it takes the character
 * from whichever screen manager exists (main menu or stage select) and fills every
 * StatsUpgradeElement from CharacterData queries. It then finds that character's uid in the
 * player's team member list to decide which arrows to show. ChangeSelectedLeft and
 * ChangeSelectedRight step from the index stored by the last UpdateArrows call, so UpdateArrows
 * has to follow every UpdateElements.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// This is for Edit Team and in game
/// 
/// </summary>
public class StatsUpgradeController : MonoBehaviour
{

	public const string GLITCH_SPRITE_PATH = "Sprites/CharacterGlitchSprites/";
	public const string GLITCH_SPRITE_ALTER_PATH = "Sprites/GlitchSprites/";
	public const string GLITCH_SPRITE_PATH_MINION = "Sprites/UI3.0/VersusAndDialogSprites/Minions_Silhouette";

	public UILabel name;
	public UILabel level;
	public StatsUpgradeElement[] statsUpgradeElements;
	public GlitchPrefabScript glitch;
	public GameObject leftArrow;
	public GameObject rightArrow;

	public List<Sprite> glitchSprites = new List<Sprite>();
	public List<Sprite> glitchSpritesMinion = new List<Sprite>();

	/// <summary>
	/// Position of currentCharacter in pdataController.kTeamMembers, or -1 when it is not found;
	/// only UpdateArrows writes it.
	/// </summary>
	int currentCharacterIndex = -1;

	public CharacterData currentCharacter;

	private PlayerDataController _pdataController;
	/// <summary>
	/// Looks up PlayerDataController.instance on first use and caches it.
	/// </summary>
	protected PlayerDataController pdataController { get { return _pdataController ?? (_pdataController = PlayerDataController.instance); } }

	protected int userLevel {
		get {
			return pdataController.userLevel;
		}
	}

	void Awake()
	{
		InitializeElements();
	}

	void OnEnable()
	{
		UpdateElements();
		UpdateArrows();
	}


	void InitializeElements()
	{
		for(int i = 0; i < statsUpgradeElements.Length; i++)
		{
			StatsUpgradeElement el = statsUpgradeElements[i];
			el.Initilialize();
		}
	}

	/// <summary>
	/// Refreshes a single row after one stat changes; unlike UpdateElements it leaves maxPartition
	/// as it was, and it needs an element of that type to exist, since the lookup returns null
	/// otherwise.
	/// </summary>
	public void UpdateElement(CharacterData.StatType type)
	{
		StatsUpgradeElement el = GetStatsUpgradeElement(type);
		el.currentStats = currentCharacter.GetTotalComputedStatFromUserLevelWithGacha(type);
		el.currentPartition = currentCharacter.GetStatUpgradePartition(type);
		el.statsAdded = currentCharacter.GetStatPerStatUpgradePartition(type);
		el.price = currentCharacter.GetStatUpgradePricePartition(type);
	}
	
	public void UpdateElements()
	{
		if(MainMenuManager.instance != null)
		{
			// In edit team the shown character is the button last selected in TeamManager;
			// otherwise it is the main menu's selected member. If neither manager exists, nothing
			// is refreshed.
			CharacterData cdata = MainMenuManager.instance.editTeamIsActive ? TeamManager.instance.lastSelectedMember.cdata : 
																			MainMenuManager.instance.mainMenuSelectedMember;
			UpdateElements(cdata);
		}
		else 
		if(StageSelectScreenManagerV2.instance != null)
		{
			UpdateElements(pdataController.GetActiveMember(0));
		}
	}

	public void UpdateElements(CharacterData cdata)
	{
		currentCharacter = cdata;
		name.text = cdata.userName;
		level.text = "LEVEL " + cdata.level;
		SetGlitchSprite(cdata);

		for (int i = 0; i < statsUpgradeElements.Length; i++)
		{
			StatsUpgradeElement el = statsUpgradeElements[i];
			// The cap comes from the character's current level, so every row gets the same
			// maxPartition.
			el.maxPartition = currentCharacter.GetMaxStatUpgradeFromCurrentLevel();
			el.currentStats = currentCharacter.GetTotalComputedStatFromUserLevelWithGacha(el.type);
			el.currentPartition = currentCharacter.GetStatUpgradePartition(el.type);
			el.statsAdded = currentCharacter.GetStatPerStatUpgradePartition(el.type);
			el.price = currentCharacter.GetStatUpgradePricePartition(el.type);
		}
	}

	/// <summary>
	/// Linear scan that returns the first element with a matching type, or null when none matches.
	/// </summary>
	public StatsUpgradeElement GetStatsUpgradeElement(CharacterData.StatType type)
	{
		for(int i = 0; i < statsUpgradeElements.Length; i++)
		{
			if(statsUpgradeElements[i].type == type)
			{
				return statsUpgradeElements[i];
			}
		}

		return null;
	}

	public void SetGlitchSprite(CharacterData cdata)
	{
		Sprite glitchSprite = null;

		string charModelName = CharacterListingData.instance.GetCharacterModelName(cdata);
		// Minions are recognised by "Minion" in the model name and pick their sprite by index
		// instead of by name.
		if(!charModelName.Contains("Minion"))
		{
			for (int i = 0; i < glitchSprites.Count; i++)
			{
				// Case-insensitive match of the sprite asset name against the character's first
				// name; if nothing matches, glitchSprite stays null and the current portrait is
				// left in place.
				if(glitchSprites[i].name.ToLower() == cdata.characterFirstName.ToLower())
				{
					glitchSprite = glitchSprites[i];
					break;
				}
			}
		}
		else//Minion
		{
			// Clamps the minion index into the list, e.g. index 15 with 12 sprites uses the sprite
			// at 11.
			int index = Mathf.Clamp(cdata.index, 0, glitchSpritesMinion.Count - 1);
			glitchSprite = glitchSpritesMinion[index];
		}
			
		if(glitchSprite!=null)
		{
			glitch.sprite1.sprite2D = glitchSprite;
			glitch.sprite2.sprite2D = glitchSprite;

			//Make sure the height is proper as assigning and setting the pixel perfect 
			//is messing up the image height
			glitch.sprite1.keepAspectRatio = UIWidget.AspectRatioSource.Free;
			glitch.sprite1.MakePixelPerfect();
			glitch.sprite1.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			// With BasedOnHeight set after the pixel-perfect pass, fixing the height at 512 scales
			// the width from the sprite's native proportions.
			glitch.sprite1.height = 512;
			glitch.sprite2.keepAspectRatio = UIWidget.AspectRatioSource.Free;
			glitch.sprite2.MakePixelPerfect();
			glitch.sprite2.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			glitch.sprite2.height = 512;
		}
	}

	public void UpdateArrows()
	{
		// Reset first so a character missing from the list cannot keep the previous index.
		currentCharacterIndex = -1;
		for(int i = 0; i < pdataController.kTeamMembers.Count; i++)
		{
			if(currentCharacter.uid == pdataController.kTeamMembers[i])
			{
				currentCharacterIndex = i;
				break;
			}
		}

		if(currentCharacterIndex==-1)
		{
			// On a miss the arrows keep whatever state they had before.
			Debug.LogError("CHARACTER NOT FOUND");
			return;
		}

		// Example with 4 members: index 0 shows only the right arrow, index 3 only the left, and
		// indices 1 and 2 show both.
		if(pdataController.kTeamMembers.Count==1)
		{
			leftArrow.SetActive(false);
			rightArrow.SetActive(false);
		}
		else
		if(currentCharacterIndex == 0)
		{
			leftArrow.SetActive(false);
			rightArrow.SetActive(true);
		}
		else
		if(currentCharacterIndex == pdataController.kTeamMembers.Count-1)
		{
			leftArrow.SetActive(true);
			rightArrow.SetActive(false);
		}
		else
		{
			leftArrow.SetActive(true);
			rightArrow.SetActive(true);
		}

	}

	public void ChangeSelectedLeft()
	{
		// Steps one back from the stored index; UpdateArrows hides the left arrow at index 0, so
		// this step is not offered there.
		UpdateElements(pdataController.GetMember(currentCharacterIndex-1));
		UpdateArrows();
	}

	public void ChangeSelectedRight()
	{
		UpdateElements(pdataController.GetMember(currentCharacterIndex+1));
		UpdateArrows();
	}
}
