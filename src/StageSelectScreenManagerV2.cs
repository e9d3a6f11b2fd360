using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the stage map: one page per district, of which only the shown one is active (its map
/// points wake on first showing and take that district's opponent), the page arrows and dots, the
/// selected map point, the bet, district, store and upgrade popups, and Proceed into the fight.
/// The map object itself is what MapPoint pans; defaultPosition is where it rests.
/// </summary>
public class StageSelectScreenManagerV2 : MonoBehaviour {

	// Kept after the map is left: the end screen still counts the map's pages.
	public static StageSelectScreenManagerV2 instance;

	const int STAGES_PER_DISTRICT = 5;
	const float MOVE_TIME = 0.3f;
	const float POPUP_TIME = 0.2f;
	const string MAIN_MENU_SCENE = "MainMenu";

	public List<PagePointManager> pagePoints = new List<PagePointManager>();
	public GameObject pageDots;
	public List<UI2DSprite> dots = new List<UI2DSprite>();
	public GameObject pageLeftArrow;
	public GameObject pageRightArrow;

	// The enemy arrows of a main-target point.
	public GameObject arrows;
	public GameObject leftArrow;
	public GameObject rightArrow;

	public GameObject pagePointShade;
	public GameObject proceedButton;
	public Vector3 defaultPosition;

	public GameObject betPopUp;
	public UILabel lblBetAmount;
	public int minBet = 100;
	public int maxBet = 1000;
	public int betStep = 100;

	public GameObject districtPopUp;
	public UILabel lblDistrictName;
	public UILabel lblDistrictDescription;
	public UI2DSprite districtImage;

	public GameObject storePopUp;
	public GameObject goldPanel;
	public GameObject bucksPanel;

	public GameObject upgradesPopUp;
	public StatsUpgradeController statsUpgradeController;

	// Portraits and names of the catalogue's characters, by character index.
	public List<Sprite> tempGlitchSprites = new List<Sprite>();
	public List<string> tempGlitchNames = new List<string>();

	public int dotIndex;
	public bool enableClick = true;
	public bool isAnimating;

	bool _isMoving;
	bool _isBetting;
	bool _isShowingDistrict;
	int _betAmount;
	MapPoint _selectedPoint;

	public bool isMoving { get { return _isMoving; } }
	public bool isBetting { get { return _isBetting; } }
	public bool isShowingDistrict { get { return _isShowingDistrict; } }
	public int betAmount { get { return _betAmount; } }
	public MapPoint selectedPoint { get { return _selectedPoint; } }

	PlayerDataController pdataController { get { return PlayerDataController.instance; } }

	// The last district the player has reached.
	int lastOpenPage { get { return Mathf.Clamp(pdataController.stageLevel / STAGES_PER_DISTRICT, 0, pagePoints.Count - 1); } }

	void Awake () {
		instance = this;
		defaultPosition = transform.localPosition;

		CharacterListingData listing = CharacterListingData.instance;
		if (tempGlitchSprites.Count == 0) {
			for (int i = 0; i < listing.characterMap.Count; ++i) {
				CharacterData cdata = listing.GetCharacterByIndex(i);
				tempGlitchSprites.Add(Resources.Load<Sprite>(StatsUpgradeController.GLITCH_SPRITE_ALTER_PATH + cdata.characterFirstName.ToLower()));
				tempGlitchNames.Add(cdata.characterName);
			}
		}

		dotIndex = lastOpenPage;
		ShowPage();
	}

	void Start () {
		betPopUp.SetActive(false);
		districtPopUp.SetActive(false);
		storePopUp.SetActive(false);
		upgradesPopUp.SetActive(false);
		arrows.SetActive(false);
		proceedButton.SetActive(false);
		CheckArrows();

		// A district just opened by the last win is introduced first.
		if (pdataController.isNewDistrict) {
			pdataController.isNewDistrict = false;
			ShowDistrictPopUp();
		}
	}

	void ShowPage () {
		for (int i = 0; i < pagePoints.Count; ++i) {
			pagePoints[i].gameObject.SetActive(i == dotIndex);
		}
		ShowMapPoints();
	}

	MapPoint[] pageMapPoints { get { return pagePoints[dotIndex].GetComponentsInChildren<MapPoint>(true); } }

	/// <summary>
	/// Shows the current page's points, except the cleared ones and a match point already fought
	/// within the last day.
	/// </summary>
	public void ShowMapPoints () {
		bool isMatchAvailable = (System.DateTime.Now - pdataController.dailyMatchTime).TotalDays >= 1;
		foreach (MapPoint point in pageMapPoints) {
			point.gameObject.SetActive(!point.isCleared && (isMatchAvailable || !point.name.Contains("Match")));
		}
	}

	public void SelectPoint (MapPoint point) {
		if (_selectedPoint != null && _selectedPoint != point) {
			_selectedPoint.SetFrameActive(false);
		}
		if (_isBetting) HideBetPopUp();
		_selectedPoint = point;
		pdataController.latestMapPointIndex = System.Array.IndexOf(pageMapPoints, point);
		if (point.name.Contains("Challenge")) {
			SetBetAmount(minBet);
		}
	}

	// Closes the frames of the page's points while the selected one slides in.
	public void HidePointDetails () {
		foreach (MapPoint point in pageMapPoints) {
			point.SetFrameActive(false);
		}
	}

	public void CheckArrows () {
		SetButtonEnable(pageLeftArrow, dotIndex > 0);
		SetButtonEnable(pageRightArrow, dotIndex < lastOpenPage);
		for (int i = 0; i < dots.Count; ++i) {
			dots[i].alpha = i == dotIndex ? 1f : 0.3f;
		}
	}

	public void SetButtonEnable (GameObject button, bool isEnabled) {
		UIButton uiButton = button.GetComponent<UIButton>();
		if (uiButton != null) {
			uiButton.isEnabled = isEnabled;
		} else {
			button.GetComponent<Collider>().enabled = isEnabled;
		}
	}

	// Shows the page of dotIndex, letting go of the selected point.
	public void Move () {
		StopCoroutine("MoveCoroutine");
		StartCoroutine("MoveCoroutine");
	}

	IEnumerator MoveCoroutine () {
		_isMoving = true;
		if (_selectedPoint != null) {
			_selectedPoint.SetFrameActive(false);
			_selectedPoint = null;
		}
		if (_isBetting) HideBetPopUp();
		arrows.SetActive(false);
		proceedButton.SetActive(false);
		pageDots.SetActive(true);
		iTween.MoveTo(gameObject, iTween.Hash("position", defaultPosition, "islocal", true, "time", MOVE_TIME, "easeType", "easeOutQuad"));
		ShowPage();
		yield return new WaitForSeconds(MOVE_TIME);
		_isMoving = false;
	}

	// The best value of the stat among the fighters going in.
	public int GetMaxSpecificStatFromActivePlayers (CharacterData.StatType type) {
		float max = 0f;
		for (int i = 0; i < pdataController.GetActiveMembersCount; ++i) {
			max = Mathf.Max(max, pdataController.GetActiveMember(i).GetTotalComputedStatFromUserLevelWithGacha(type));
		}
		return Mathf.RoundToInt(max);
	}

	// Bet: a challenge costs the bet and pays it double.

	public void ShowBetPopUp () {
		_isBetting = true;
		betPopUp.SetActive(true);
		SetBetAmount(_betAmount);
	}

	public void HideBetPopUp () {
		_isBetting = false;
		betPopUp.SetActive(false);
	}

	public void IncreaseBetAmount () {
		SetBetAmount(_betAmount + betStep);
	}

	public void DecreaseBetAmount () {
		SetBetAmount(_betAmount - betStep);
	}

	void SetBetAmount (int amount) {
		_betAmount = Mathf.Clamp(amount, minBet, maxBet);
		lblBetAmount.text = _betAmount.ToString();
		pdataController.currentFightCost = _betAmount;
		pdataController.currentFightReward = _betAmount * 2;
		if (_selectedPoint != null) {
			_selectedPoint.FilterLabel(_selectedPoint.lblCost, _betAmount.ToString());
			_selectedPoint.FilterLabel(_selectedPoint.lblRewards, (_betAmount * 2).ToString());
		}
	}

	// District popup and leaving

	public void ShowDistrictPopUp () {
		_isShowingDistrict = true;
		PagePointManager page = pagePoints[dotIndex];
		lblDistrictName.text = page.districtName;
		lblDistrictDescription.text = page.districtDescription;
		districtImage.sprite2D = page.districtImage;
		districtPopUp.SetActive(true);
	}

	public void HideDistrictPopUp () {
		_isShowingDistrict = false;
		districtPopUp.SetActive(false);
	}

	public void ReturnToMainMenu () {
		TransitionManager.instance.TransitionTo(MAIN_MENU_SCENE);
	}

	/// <summary>
	/// Goes into the selected point's fight. A main target fights the catalogue stage the point
	/// shows (stage 0, the recruitment, before the first district) for that stage's reward; other
	/// points fight in the stage their character names, or go to the scene it names when that is
	/// no stage. The fight's cost is paid on the way in.
	/// </summary>
	public void Proceed () {
		if (_selectedPoint == null || isAnimating) return;

		StageListingData listing = StageListingData.instance;
		StageSelectCharacter behavior = _selectedPoint.enemyLineup[_selectedPoint.lineupIndex].GetComponent<StageSelectCharacter>();
		string scene;
		if (pdataController.matchType == PlayerDataController.MatchType.MainTarget) {
			Stage stage;
			if (pdataController.isGDAPMode) {
				stage = listing.SetGDAPStage();
			} else {
				stage = listing.SetCurrentStage(pdataController.isStage0 ? 0 : _selectedPoint.trueSIndex);
			}
			pdataController.currentFightReward = Mathf.RoundToInt(stage.reward);
			scene = stage.sceneName;
		} else {
			Stage stage = listing.SetCurrentStage(behavior.targetStageName);
			scene = stage != null ? stage.sceneName : behavior.targetStageName;
		}

		if (pdataController.cash < pdataController.currentFightCost) {
			GenericPopupManager.instance.ShowGenericOKPopup("NOT ENOUGH CASH", "You need " + (pdataController.currentFightCost - pdataController.cash).ToString("C0") + " more for this fight", Color.red, 0.1f);
			return;
		}
		pdataController.cash -= pdataController.currentFightCost;

		enableClick = false;
		TransitionManager.instance.TransitionTo(scene);
	}

	// Store popup: the buttons open it and set isAnimating, which clears once it has opened.

	public void ShowGoldItems () {
		StartCoroutine(ShowStoreCoroutine(true));
	}

	public void ShowBucksItems () {
		StartCoroutine(ShowStoreCoroutine(false));
	}

	IEnumerator ShowStoreCoroutine (bool isGold) {
		enableClick = false;
		storePopUp.SetActive(true);
		goldPanel.SetActive(isGold);
		bucksPanel.SetActive(!isGold);
		yield return new WaitForSeconds(POPUP_TIME);
		isAnimating = false;
	}

	public void HideStorePopUp () {
		storePopUp.SetActive(false);
		enableClick = true;
	}

	// Upgrades popup: the first active fighter's stats, bought with cash.

	public void EnableUpgradesPopup (bool isEnabled) {
		upgradesPopUp.SetActive(isEnabled);
		enableClick = !isEnabled;
		if (isEnabled) {
			statsUpgradeController.UpdateElements();
		}
	}

	public void UpgradeStats (CharacterData.StatType type) {
		CharacterData cdata = statsUpgradeController.currentCharacter;
		int price = Mathf.RoundToInt(cdata.GetStatUpgradePricePartition(type));
		if (pdataController.cash < price) {
			GenericPopupManager.instance.ShowGenericOKPopup("NOT ENOUGH CASH", "You need " + (price - pdataController.cash).ToString("C0") + " more to upgrade", Color.red, 0.1f);
		} else if (cdata.IsStatUpgradeAvailable(type)) {
			pdataController.cash -= price;
			cdata.AddStatUpgrade(type, 1f);
			statsUpgradeController.UpdateElement(type);
			HeaderScript.instance.UpdateCash();
		} else {
			GenericPopupManager.instance.ShowGenericOKPopup("UPGRADE MAXED OUT", "Level up your troop to get more upgrades", Color.red, 0.1f);
		}
	}
}
