/*
 * Drives one clickable point on the stage-select map and the enemy lineup attached to it. Awake
 * hides points with an empty lineup and lays out the rest, and Update keeps a dot-and-indicator
 * blink looping. OnClick sets the match type from the GameObject's name and stores reward and cost
 * in PlayerDataController. It then pans StageSelectScreenManagerV2 toward the point and runs
 * ToggleItemsCoroutine, which hides the manager's controls, slides in the chosen enemy and fills
 * in the mission labels. lineupIndex, together with the manager's dotIndex, picks the stage from
 * StageListingData, and the manager's isAnimating flag blocks new clicks until the coroutine
 * finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExtensionMethods;

public class MapPoint : MonoBehaviour {
	public GameObject frame;
	public UI2DSprite glow;
	public UI2DSprite indicator;

	/// <summary>
	/// True while BlinkIndicatorCoroutine runs; Update starts a new blink only when this is false,
	/// so one blink cycle plays at a time.
	/// </summary>
	bool isBlinking = false;
	public UI2DSprite dot;
    public bool isCleared = false;
    public List<GameObject> enemyLineup = new List<GameObject>();
    public bool isMainMission;
    public int stage;
    public MissionType type;

    public UILabel lblName;
    public UILabel lblMinionName;
    public UILabel lblLevel;
    public UILabel lblFights;
    public UILabel lblSoldiers;
    public UILabel lblRewards;
    public UILabel lblCost;

    public GameObject recommendedStatFrame;
    public UILabel lblRecommendedStat;
    public UILabel lblStat;
    public UILabel lblCharStat;

    private int currentFights = 0;

    /// <summary>
    /// Position in enemyLineup of the enemy being shown, 0 to 4 for main missions; it also feeds
    /// trueSIndex and trueSStage.
    /// </summary>
    public int lineupIndex = 0;
    public int enemiesUnlocked = 0;

	private UI2DSprite _ui2dSprite;
	public UI2DSprite ui2dSprite
	{
		get { 
			// Looks up the UI2DSprite on first use and caches it so later reads reuse the same
			// component.
			return _ui2dSprite ?? (_ui2dSprite = GetComponent<UI2DSprite>());
		}
	}

    private PlayerDataController _pdataController;
    protected PlayerDataController pdataController
    {
        get
        {
            // Resolves the shared PlayerDataController instance on first access and keeps it.
            return _pdataController ?? (_pdataController = PlayerDataController.instance);
        }
    }

    private StageSelectScreenManagerV2 _stageSelectScreenManagerV2;
    protected StageSelectScreenManagerV2 stageSelectScreenManagerV2
    {
        get
        {
            return _stageSelectScreenManagerV2 ?? (_stageSelectScreenManagerV2 = StageSelectScreenManagerV2.instance);
        }
    }

    public int trueSIndex
    {
        get
        {
            // Absolute stage number: each page of dots holds five stages and numbering starts at
            // 1, so dotIndex 1 with lineupIndex 2 gives 1 + 2 + 5 = 8.
            return 1 + lineupIndex + stageSelectScreenManagerV2.dotIndex * 5;
        }
    }

    public Stage trueSStage
    {
        get
        {
            return StageListingData.instance.GetStage(trueSIndex);
        }
    }

    public int modStageLevel
    {
        get
        {
            // The player's stage level reduced to its place within a group of five; stageLevel 7
            // gives 2.
            return pdataController.stageLevel % 5;
        }
    }

    void Awake() {
        var sprite = ui2dSprite;

        AudioManager.instance.play_bgm("Audio/BGM/StageMap");
        // A point with no enemies counts as cleared and is hidden together with its glow;
        // otherwise its lineup is laid out.
        if (enemyLineup.Count == 0) {
            isCleared = true;
            glow.gameObject.SetActive(false);
            gameObject.SetActive(false);
        } else {
            DisplayEnemyLineup();
        }
    }

    public void DisplayEnemyLineup() {
        float pos_x;
        // Points whose name contains "Mission" start their lineup further to the right.
        if (gameObject.name.Contains("Mission")) {
            pos_x = 270f;
        } else {
            pos_x = 185f;
        }

        for (int i = 0; i < enemyLineup.Count; i++)
        {
            // Entries are spaced 150 apart and keep their own y; with pos_x 185 the third entry (i
            // = 2) sits at x 485.
            enemyLineup[i].transform.localPosition = new Vector2(pos_x + (150 * i), enemyLineup[i].transform.localPosition.y);
            // Depth falls as i rises, so earlier entries draw over later ones, and every entry is
            // tinted dark gray until it is shown.
            enemyLineup[i].GetComponent<UI2DSprite>().depth = 4 - i;
            enemyLineup[i].GetComponent<UI2DSprite>().color = new Color32(40, 40, 40, 255);
        }
    }

    void Update() {
        if(!isBlinking) {
            // Stopping by name before starting ensures no earlier blink instance is still running
            // when a new cycle begins.
            StopCoroutine("BlinkIndicatorCoroutine");
            StartCoroutine("BlinkIndicatorCoroutine");
        }
    }

	public void SetSpriteAlpha(float val)
	{
		ui2dSprite.alpha = val;
	}

	public void SetFrameActive(bool flag) {
        frame.SetActive(flag);
    }

    void OnClick() {
        AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
        // Ignores clicks on the point that is already selected, and any click while a selection
        // animation is still running.
        if (
        	StageSelectScreenManagerV2.instance.selectedPoint == this
            || StageSelectScreenManagerV2.instance.isAnimating
        ) { 
        	return;
        }
        
        if (isMainMission) {
            // For main missions, picks which lineup entry to show: the last one if the player's
            // progress is past this page, else stageLevel % 5. For stageLevel 7 on dotIndex 0, 2 +
            // 0 < 7 gives index 4; on dotIndex 1, 2 + 5 = 7 is not below 7, so the index is 2.
            if((pdataController.stageLevel % 5) + (stageSelectScreenManagerV2.dotIndex * 5) < pdataController.stageLevel) {
                lineupIndex = 4;
            } else {
                lineupIndex = pdataController.stageLevel % 5;
            }
        }

        // Set here and cleared only at the end of ToggleItemsCoroutine, so further clicks stay
        // blocked for the whole animation.
        stageSelectScreenManagerV2.isAnimating = true;
        stageSelectScreenManagerV2.arrows.SetActive(false);
        var behavior = enemyLineup[lineupIndex].GetComponent<StageSelectCharacter>();
        behavior.lineupIndex = lineupIndex;

        // The GameObject name selects the match type, and only Mission:Target keeps the page
        // arrows visible; any other name loads the character's target scene straight away.
        switch(gameObject.name)
        {
            case "Mission:Target":
                pdataController.matchType = PlayerDataController.MatchType.MainTarget;
                stageSelectScreenManagerV2.arrows.SetActive(true);
            break;
            case "FightClub:Match":
                pdataController.matchType = PlayerDataController.MatchType.MatchFight;
                stageSelectScreenManagerV2.arrows.SetActive(false);
            break;
            case "Mission:Daily":
                pdataController.matchType = PlayerDataController.MatchType.DailyQuest;
                stageSelectScreenManagerV2.arrows.SetActive(false);
            break;
            case "Mission:Challenge":
                pdataController.matchType = PlayerDataController.MatchType.Challenge;
                stageSelectScreenManagerV2.arrows.SetActive(false);
            break;
            case "Mission:Target0":
                pdataController.matchType = PlayerDataController.MatchType.MainTarget;
                stageSelectScreenManagerV2.arrows.SetActive(false);
            break;
            default:
                var scene = behavior.targetStageName;
                StageListingData.instance.SetCurrentStage(scene);
                TransitionManager.instance.TransitionTo(scene);
            break;
        }

        pdataController.enemyBossIndex = behavior.characterIndex;
        behavior.ShowDetails();
        stageSelectScreenManagerV2.SelectPoint(this);

        // Reward and cost are read back from the labels, so lblRewards must hold an integer
        // string; a point without a cost label charges 0.
        pdataController.currentFightReward = int.Parse(lblRewards.text);
        pdataController.currentFightCost = lblCost != null ? int.Parse(lblCost.text) : 0;

        stageSelectScreenManagerV2.pageDots.SetActive(false);

        // The frame sprite's name picks the pan offset from this point: x + 330 and y - 42 for
        // frame1, else x + 231 and y + 29, both added to the manager's default position and
        // tweened over 0.3 seconds.
        if (frame.GetComponent<UI2DSprite>().sprite2D.name == "frame1") {
            iTween.MoveTo(stageSelectScreenManagerV2.gameObject, iTween.Hash("position",
                                         new Vector3(transform.localPosition.x + 230 + 100 + stageSelectScreenManagerV2.defaultPosition.x,
                                                     transform.localPosition.y - 42 + stageSelectScreenManagerV2.defaultPosition.y, 
                                                     stageSelectScreenManagerV2.transform.localPosition.z),
                                         "islocal", true,
                                         "time", .3f,
                                         "easeType", "easeOutQuad")
                        );
        } else {
            iTween.MoveTo(stageSelectScreenManagerV2.gameObject, iTween.Hash("position",
                                         new Vector3(transform.localPosition.x + 191 + 40 + stageSelectScreenManagerV2.defaultPosition.x,
                                         transform.localPosition.y + 29 + stageSelectScreenManagerV2.defaultPosition.y, 
                                         stageSelectScreenManagerV2.transform.localPosition.z),
                                         "islocal", true,
                                         "time", .3f,
                                         "easeType", "easeOutQuad")
                        );
        }

        // Restarting by name drops any half-finished toggle left over from an earlier click.
        StopCoroutine("ToggleItemsCoroutine");
        StartCoroutine("ToggleItemsCoroutine");
    }

    IEnumerator ToggleItemsCoroutine() {
        stageSelectScreenManagerV2.HidePointDetails();

        var instance = stageSelectScreenManagerV2;
        // The manager's shade, proceed button and arrows stay hidden for half a second while the
        // pan plays.
        instance.pagePointShade.SetActive(false);
        instance.proceedButton.SetActive(false);
        StaticUtilities.SetGameObjectActive(instance.leftArrow, false);
        StaticUtilities.SetGameObjectActive(instance.rightArrow, false);
        yield return new WaitForSeconds(0.5f);

        if (PlayerDataController.instance.isTutorial) {
            stageSelectScreenManagerV2.proceedButton.transform.GetChild(0).gameObject.SetActive(true);
        }
        // Another point may have been selected during the wait, so the frame and the Challenge bet
        // popup appear only if this point is still the selection.
        if (stageSelectScreenManagerV2.selectedPoint == this) {
            frame.SetActive(true);
            if (gameObject.name.Contains("Challenge")) {
                stageSelectScreenManagerV2.ShowBetPopUp();
            }
        }

        MoveLeft(enemyLineup[lineupIndex], 0.1f, 0.5f);

        StageSelectScreenManagerV2.instance.ShowMapPoints();
        // Mission labels are filled only when the frame is showing and the player is not on stage
        // 0.
        if (frame.activeSelf && !pdataController.isStage0) {
            DisplayMission();
        }

        instance.pagePointShade.SetActive(true);
        instance.proceedButton.SetActive(true);
        StaticUtilities.SetGameObjectActive(instance.leftArrow, true);
        StaticUtilities.SetGameObjectActive(instance.rightArrow, true);

        // The left arrow works unless the first entry is shown. The right arrow works only when
        // this stage is below the player's stage level and the entry is not the fifth; dotIndex 0,
        // lineupIndex 2 and stageLevel 7 give trueSIndex 3 < 7, so it is enabled.
        stageSelectScreenManagerV2.SetButtonEnable(instance.leftArrow, (lineupIndex != 0));
        stageSelectScreenManagerV2.SetButtonEnable(instance.rightArrow, 
            ( trueSIndex < pdataController.stageLevel) && (lineupIndex != 4) );

        // isAnimating clears one second after the controls return, about 1.5 seconds after the
        // click.
        yield return new WaitForSeconds(1f);

        StageSelectScreenManagerV2.instance.isAnimating = false;
    }

    IEnumerator BlinkIndicatorCoroutine() {
        isBlinking = true;

        // Dot alpha ramps up to 1.0 and back down, one step per frame.
        List<float> dotAlphas = new List<float>{0.2f, 0.4f, 0.6f, 0.8f, 1.0f, 0.8f, 0.6f, 0.4f, 0.05f };
        List<float> indicatorAlphas = new List<float>{0.0f, 0.4f, 0.6f, 0.8f, 1.0f, 0.8f, 0.6f, 0.4f, 0.2f, 0.0f };
        // Integer division gives 9 / 2 = 4, so the pause and the indicator pop land on the
        // full-alpha step.
        int dotAlphasMidPoint = Mathf.FloorToInt(dotAlphas.Count / 2);
        for (int i = 0; i < dotAlphas.Count; ++i) {
            dot.alpha = dotAlphas[i];
            if (i == dotAlphasMidPoint) {
                // At that step the indicator is set to 1.5 times its size and tweened up from zero
                // scale over 0.5 seconds, and the loop pauses 0.1 seconds.
                indicator.transform.localScale = Vector3.one * 1.5f;
                iTween.ScaleFrom(indicator.gameObject, iTween.Hash("scale", Vector3.zero,
                    "time", 0.5f,
                    "easeType", iTween.EaseType.linear));
                yield return new WaitForSeconds(0.1f);
                continue;
            }
            yield return new WaitForEndOfFrame();
        }

        // Waits one frame per step over ten steps with a 0.1 second pause at step 4, then 0.2
        // seconds more before the next cycle is allowed.
        int indicatorAlphasMidPoint = Mathf.FloorToInt(dotAlphas.Count / 2);
        for (int i = 0; i < indicatorAlphas.Count; ++i) {
            if (i == indicatorAlphasMidPoint) {
                yield return new WaitForSeconds(0.1f);
                continue;
            }
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(0.2f);
        isBlinking = false;
    }

    public void StopBlinking() {
        StopCoroutine("BlinkIndicatorCoroutine");
        // Resets the 1.5x scale a stopped blink may leave behind, and clears the flag so Update
        // can start blinking again.
        indicator.transform.localScale = Vector3.one;
        isBlinking = false;
    }

     /// <summary>
     /// Places the item offset units to the right of where it stands and tweens it back over time
     /// seconds, so it slides left into place; the swoosh plays only when background music volume
     /// is above 0.2.
     /// </summary>
     void MoveLeft(GameObject item, float offset, float time) {
        if (AudioManager.instance.bgmAudioSource.volume > 0.2f) {
            AudioManager.instance.play_sfx("Audio/SFX/UISwoosh", Vector3.zero, 1f);
        }
        var pos = item.transform.position;
        item.transform.position = new Vector3(pos.x + offset, pos.y, pos.z);

        item.SetActive(true);

        iTween.MoveTo(item, pos, time);
    }


    void DisplayMission()
    {
        if(isMainMission)
        {
            // Stages in area 8 always show the name Kingpin.
            if(trueSStage.area == 8) {
                FilterLabel(lblName, "Kingpin");
                FilterLabel(lblMinionName, "Kingpin");
            }
            else {
                FilterLabel(lblName, trueSStage.alterName);
                FilterLabel(lblMinionName, trueSStage.alterName);
            }
            FilterLabel(lblRewards, string.Format("{0}", trueSStage.reward));
            FilterLabel(lblSoldiers, string.Format("{0}", trueSStage.enemyCount));

            // The recommended stat panel appears only for stage values above 1, showing the stage
            // value beside the best active player's value for that stat.
            if (trueSStage.recommendedStatValue > 1f) {
                recommendedStatFrame.SetActive(true);
                int maxStatValue = stageSelectScreenManagerV2.GetMaxSpecificStatFromActivePlayers(trueSStage.recommendedStatType);
                FilterLabel(lblRecommendedStat, "RECOMMENDED\n" + trueSStage.recommendedStatType.ToString());
                FilterLabel(lblCharStat, string.Format("{0}", maxStatValue));
                FilterLabel(lblStat, string.Format("{0}", trueSStage.recommendedStatValue));
            } else {
                recommendedStatFrame.SetActive(false);
            }
        }

        FilterLabel(lblLevel, string.Format("{0}", trueSStage.areaIndex));

        // Shows the entry as n of 5 for main missions and n of 1 otherwise; lineupIndex 2 on a
        // main mission reads 3/5.
        FilterLabel(lblFights, (lineupIndex + 1) + "/" + (isMainMission ? 5 : 1) );

        if (gameObject.name.Contains("Challenge")) {
            // Challenge points show the active team count plus two as soldiers, replacing any
            // value set above.
            FilterLabel(lblSoldiers, string.Format("{0}", pdataController.GetActiveMembersCount + 2));
        }
    }

    public void FilterLabel(UILabel label, string value) {
        // Labels may be left unassigned; null ones are skipped.
        if (label != null) { label.text = value; }
    }

    public void ShowPreviousEnemy() {
        if (lineupIndex > 0) {
            --lineupIndex;
            stageSelectScreenManagerV2.SetButtonEnable(stageSelectScreenManagerV2.leftArrow, lineupIndex != 0);
            // The right arrow is enabled if the entry is below the stage level's place in its
            // group of five, or if this stage is below the player's stage level.
            stageSelectScreenManagerV2.SetButtonEnable(stageSelectScreenManagerV2.rightArrow, (lineupIndex < modStageLevel || trueSIndex < pdataController.stageLevel));
            UpdateMainMissionMapPointInfo();
            var behavior = enemyLineup[lineupIndex].GetComponent<StageSelectCharacter>();
            behavior.enabled = true;
            behavior.ShowDetails();
        }
    }

    public void ShowNextEnemy() {
        // Advances only within the five entries, and only while the entry plus five per earlier
        // area does not exceed stageLevel. For area 2, lineupIndex 1 and stageLevel 7, 6 ≤ 7 moves
        // to index 2; the right arrow then checks 2 + 5 < 7 and is disabled.
        if ( (lineupIndex + (trueSStage.area - 1) * 5) <= pdataController.stageLevel && lineupIndex < 4) {
            ++lineupIndex;
            stageSelectScreenManagerV2.SetButtonEnable(stageSelectScreenManagerV2.leftArrow, lineupIndex != 0);
            stageSelectScreenManagerV2.SetButtonEnable(stageSelectScreenManagerV2.rightArrow, ((lineupIndex + (trueSStage.area - 1) * 5) < pdataController.stageLevel && lineupIndex < 4));
            UpdateMainMissionMapPointInfo();
            var behavior = enemyLineup[lineupIndex].GetComponent<StageSelectCharacter>();
            behavior.enabled = true;
            behavior.ShowDetails();
        }
    }

    void UpdateMainMissionMapPointInfo() {
        // Refreshes the labels for the newly shown stage and stores its reward in
        // PlayerDataController so a later fight uses it; the fight count always reads out of 5.
        FilterLabel(lblLevel, string.Format("{0}", trueSStage.areaIndex));
        FilterLabel(lblSoldiers, string.Format("{0}", trueSStage.enemyCount));

        FilterLabel(lblFights, (lineupIndex + 1) + "/" + 5 );
        FilterLabel(lblRewards, string.Format("{0}", trueSStage.reward));
        pdataController.currentFightReward = int.Parse(lblRewards.text);

        if (trueSStage.recommendedStatValue > 1f) {
            recommendedStatFrame.SetActive(true);
            int maxStatValue = stageSelectScreenManagerV2.GetMaxSpecificStatFromActivePlayers(trueSStage.recommendedStatType);
            FilterLabel(lblRecommendedStat, "RECOMMENDED\n" + trueSStage.recommendedStatType.ToString());
            FilterLabel(lblCharStat, string.Format("{0}", maxStatValue));
            FilterLabel(lblStat, string.Format("{0}", trueSStage.recommendedStatValue));
        } else {
            recommendedStatFrame.SetActive(false);
        }
    }
}
