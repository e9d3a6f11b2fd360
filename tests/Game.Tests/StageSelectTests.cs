/*
 * Drives the stage-select map in a hand-built scene and checks the stage catalogue and the
 * ambience behind it. The constructor registers BuildMap for "StageSelect" and empty scenes for
 * the menu and every stage, then sets a fixed player state. OpenMap sets the stage level and loads
 * the map. Tests then tap buttons by name or click map points through Select, which waits for the
 * map's animation to end. Fields that BuildMap reads, such as withDaily, take effect only if set
 * before OpenMap. The last three tests use the catalogue and the ambience component directly,
 * without loading the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The stage map: a scene of two district pages, each with a main-target point of five
// enemies and a challenge point, the manager's arrows, popups and labels.
public class StageSelectTests : GameTest {
	/// <summary>
	/// Assigned by BuildMap when the "StageSelect" scene loads, so it is null until OpenMap has
	/// run.
	/// </summary>
	StageSelectScreenManagerV2 map;
	/// <summary>
	/// Read only inside BuildMap, so set it before OpenMap to give each page a "Mission:Daily"
	/// point. That point is added to neither the matches nor the target lists.
	/// </summary>
	bool withDaily;
	PlayerDataController pdc { get { return PlayerDataController.instance; } }

	public StageSelectTests() {
		// Drops a catalogue left by an earlier test, so the next use of StageListingData.instance
		// starts from the player data set here; the catalogue test does the same for each gang.
		StageListingData.instance = null;
		Host.RegisterScene("StageSelect", BuildMap);
		Host.RegisterScene("MainMenu");
		// Registers "Stage0-Recruitment" and "Stage1" to "Stage8". A stage's sceneName is "Stage"
		// plus its area, and proceeding from the map loads that scene, so every area needs one
		// registered.
		for (int i = 0; i <= 8; ++i) Host.RegisterScene(i == 0 ? "Stage0-Recruitment" : "Stage" + i);
		pdc.gangIndex = 3;
		pdc.isTutorial = false;
		pdc.isStage0 = false;
	}

	/// <summary>
	/// The root stays inactive while the manager and points are wired and is switched on only at
	/// the end. Unity runs Awake and OnEnable of components on an inactive object only once it is
	/// activated, so the map starts with every reference in place.
	/// </summary>
	void BuildMap() {
		var root = new GameObject("Map");
		root.SetActive(false);
		map = root.AddComponent<StageSelectScreenManagerV2>();
		map.arrows = Child(root, "EnemyArrows");
		map.leftArrow = Button(map.arrows, "EnemyLeft", StageSelectButtonScriptV2.Button.ENEMY_LEFT);
		map.rightArrow = Button(map.arrows, "EnemyRight", StageSelectButtonScriptV2.Button.ENEMY_RIGHT);
		map.pageLeftArrow = Button(root, "PageLeft", StageSelectButtonScriptV2.Button.LEFT);
		map.pageRightArrow = Button(root, "PageRight", StageSelectButtonScriptV2.Button.RIGHT);
		map.pageDots = Child(root, "PageDots");
		map.pagePointShade = Child(root, "Shade");
		map.proceedButton = Button(root, "Proceed", StageSelectButtonScriptV2.Button.PROCEED);
		Child(map.proceedButton, "TutorialHand", false);
		Button(root, "Back", StageSelectButtonScriptV2.Button.BACK);
		Button(root, "BetInc", StageSelectButtonScriptV2.Button.BET_INC);
		Button(root, "BetDec", StageSelectButtonScriptV2.Button.BET_DEC);
		map.betPopUp = Child(root, "BetPopUp");
		map.lblBetAmount = Child<UILabel>(map.betPopUp, "BetAmount");
		map.districtPopUp = Child(root, "DistrictPopUp");
		map.lblDistrictName = Child<UILabel>(map.districtPopUp, "Name");
		map.lblDistrictDescription = Child<UILabel>(map.districtPopUp, "Description");
		map.districtImage = Child<UI2DSprite>(map.districtPopUp, "Image");
		map.storePopUp = Child(root, "StorePopUp");
		map.goldPanel = Child(map.storePopUp, "Gold");
		map.bucksPanel = Child(map.storePopUp, "Bucks");
		map.upgradesPopUp = Child(root, "UpgradesPopUp");
		// Two district pages, one per page dot, each starting inactive, so which page shows is
		// left to the manager. Each page gets a main target of five enemies with its TargetSpot
		// and a challenge of one enemy with its MatchSpot.
		for (int p = 0; p < 2; ++p) {
			map.dots.Add(Child<UI2DSprite>(map.pageDots, "Dot" + p));
			var page = Child(root, "District" + p, false).AddComponent<PagePointManager>();
			page.districtName = "District " + p;
			page.target = Point(page.gameObject, "Mission:Target", 5);
			page.targetPoints.Add(Child(page.gameObject, "TargetSpot").transform);
			page.matches.Add(Point(page.gameObject, "Mission:Challenge", 1));
			page.matchPoints.Add(Child(page.gameObject, "MatchSpot").transform);
			if (withDaily) Point(page.gameObject, "Mission:Daily", 1);
			map.pagePoints.Add(page);
		}
		root.SetActive(true);
	}

	/// <summary>
	/// Buttons are later found by name with GameObject.Find, so each name must be unique in the
	/// scene.
	/// </summary>
	static GameObject Button(GameObject parent, string name, StageSelectButtonScriptV2.Button id) {
		var go = Child(parent, name);
		go.AddComponent<BoxCollider>();
		go.AddComponent<UIButton>();
		go.AddComponent<StageSelectButtonScriptV2>().buttonID = id;
		return go;
	}

	static GameObject Point(GameObject page, string name, int enemies) {
		var go = Child(page, name);
		var point = go.AddComponent<MapPoint>();
		// Only the "Mission:Target" point counts as the main mission; challenge and daily points
		// do not.
		point.isMainMission = name == "Mission:Target";
		point.frame = Child(go, "Frame", false);
		point.frame.AddComponent<UI2DSprite>().sprite2D = Resources.Load<Sprite>("Sprites/frame1");
		point.glow = Child<UI2DSprite>(go, "Glow");
		point.indicator = Child<UI2DSprite>(go, "Indicator");
		point.dot = Child<UI2DSprite>(go, "Dot");
		point.recommendedStatFrame = Child(go, "Recommended");
		// Each label is set by reflection on the public field "lbl" plus the label name. GetField
		// returns null for a field MapPoint lacks, and SetValue then throws
		// NullReferenceException. Every label starts as "0".
		foreach (var label in new[] { "Name", "Level", "Fights", "Soldiers", "Rewards", "Cost" }) {
			var l = Child<UILabel>(go, label);
			l.text = "0";
			typeof(MapPoint).GetField("lbl" + label).SetValue(point, l);
		}
		var lineup = Child(go, "Lineup");
		// Enemy i gets lineupIndex i and the sprite "Sprites/enemy" plus i, so a five-enemy target
		// uses enemy0 to enemy4.
		for (int i = 0; i < enemies; ++i) {
			var enemy = Child(lineup, "Enemy" + i);
			enemy.AddComponent<UI2DSprite>();
			var character = enemy.AddComponent<StageSelectCharacter>();
			character.lineupIndex = i;
			character.enemySprite = Resources.Load<Sprite>("Sprites/enemy" + i);
			character.glitchScript = enemy.AddComponent<GlitchPrefabScript>();
			character.glitchScript.sprite1 = Child<UI2DSprite>(enemy, "Glitch1");
			character.glitchScript.sprite2 = Child<UI2DSprite>(enemy, "Glitch2");
			point.enemyLineup.Add(enemy);
		}
		return go;
	}

	void Tap(string name) {
		// GameObject.Find returns only active objects, so tapping a hidden button throws
		// NullReferenceException rather than doing nothing.
		GameObject.Find(name).SendMessage("OnClick");
	}

	MapPoint Select(string name, string cost = "0") {
		// Looks only on the page at map.dotIndex, so a point on another page cannot be selected
		// until the page changes. The cost is written before the click: the 300 set in the first
		// test is what comes off the cash, 5000 to 4700.
		var point = map.pagePoints[map.dotIndex].transform.Find(name).GetComponent<MapPoint>();
		point.lblCost.text = cost;
		point.SendMessage("OnClick");
		// Returns only after the selection animation ends, so the following taps meet a settled
		// map.
		RunUntil(() => !map.isAnimating);
		return point;
	}

	void OpenMap(int stageLevel) {
		// The stage level is set before loading because the map reads it as it starts; one tick
		// lets that startup run.
		pdc.stageLevel = stageLevel;
		Application.LoadLevel("StageSelect");
		Host.Tick();
	}

	[Fact]
	public void ProceedOnTheMainTargetFightsTheCatalogueStage() {
		pdc.cash = 5000;
		// Stage level 7 leads to stage 8. With five stages an area, stage 8 is area 2, index 3. So
		// the map opens on the second page (dotIndex 1), the target's lineupIndex is 2 and the
		// scene is "Stage2".
		OpenMap(7);
		Assert.Equal(1, map.dotIndex);
		var point = Select("Mission:Target", "300");
		Assert.Equal(2, point.lineupIndex);

		// Proceed charges the selected cost (5000 - 300 = 4700) and sets the match type and reward
		// before the stage scene loads.
		Tap("Proceed");
		RunUntil(() => Application.loadedLevelName != "StageSelect");
		Stage stage = StageListingData.instance.GetStage(8);
		Assert.Same(stage, StageListingData.instance.GetCurrentStage());
		Assert.Equal("Stage2", Application.loadedLevelName);
		Assert.Equal(PlayerDataController.MatchType.MainTarget, pdc.matchType);
		Assert.Equal(2250, pdc.currentFightReward);
		Assert.Equal(4700, pdc.cash);
		Assert.True(pdc.isLatestStage);
	}

	[Fact]
	public void BeforeTheFirstDistrictTheTargetIsTheRecruitment() {
		// With isStage0 set and stage level 0, the main target leads to stage 0, the recruitment
		// scene, with a reward of 500.
		pdc.isStage0 = true;
		withDaily = true;
		OpenMap(0);
		// A daily point shows the player's own name.
		Assert.Equal(pdc.GetMainMember.userName, Select("Mission:Daily").lblName.text);
		Select("Mission:Target");
		Tap("Proceed");
		RunUntil(() => Application.loadedLevelName != "StageSelect");
		Assert.Equal("Stage0-Recruitment", Application.loadedLevelName);
		Assert.Same(StageListingData.instance.GetStage(0), StageListingData.instance.GetCurrentStage());
		Assert.Equal(500, pdc.currentFightReward);
	}

	[Fact]
	public void BetMovesWithinItsBoundsAndSetsCostAndReward() {
		OpenMap(0);
		var point = Select("Mission:Challenge");
		Assert.True(map.isBetting);
		Assert.Equal(PlayerDataController.MatchType.Challenge, pdc.matchType);
		// Decreasing at the minimum stays at minBet. Three increments then make the fight cost
		// minBet + 3 × betStep, with a reward of twice that, also shown on the point's cost label.
		Tap("BetDec");
		Assert.Equal(map.minBet, map.betAmount);
		for (int i = 0; i < 3; ++i) Tap("BetInc");
		Assert.Equal(map.minBet + 3 * map.betStep, pdc.currentFightCost);
		Assert.Equal(2 * pdc.currentFightCost, pdc.currentFightReward);
		Assert.Equal(pdc.currentFightCost.ToString(), point.lblCost.text);
		// Fifty increments run past the top; both the amount and its label stop at maxBet.
		for (int i = 0; i < 50; ++i) Tap("BetInc");
		Assert.Equal(map.maxBet, map.betAmount);
		Assert.Equal(map.maxBet.ToString(), map.lblBetAmount.text);
	}

	[Fact]
	public void BackClosesTheBetThenShowsTheDistrictThenLeaves() {
		OpenMap(0);
		Select("Mission:Challenge");
		// Back undoes one layer at a time. The first closes the bet popup, the second opens the
		// current district's popup, and only the third leaves for the main menu. The one-second
		// run shows that the district popup does not lead away on its own.
		Tap("Back");
		Assert.False(map.isBetting);
		Assert.False(map.betPopUp.activeSelf);
		Tap("Back");
		Assert.True(map.districtPopUp.activeSelf);
		Assert.Equal("District 0", map.lblDistrictName.text);
		Host.Run(1f);
		Assert.Equal("StageSelect", Application.loadedLevelName);
		Tap("Back");
		RunUntil(() => Application.loadedLevelName != "StageSelect");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void PageArrowsShowOnlyReachedDistrictsEachWithItsOpponent() {
		// Stage level 5 leads to stage 6 in area 2, so the map opens on page 1. With only two
		// pages built, the right page arrow is disabled there.
		OpenMap(5);
		var arrangements = pdc.stageArrangements;
		Assert.Equal(1, map.dotIndex);
		Assert.False(map.pageRightArrow.GetComponent<UIButton>().isEnabled);
		Tap("PageLeft");
		// isMoving stays true while the page slides. Afterwards page 0 is the only active page and
		// the arrows swap which one is enabled.
		Assert.True(map.isMoving);
		RunUntil(() => !map.isMoving);
		Assert.True(map.pagePoints[0].gameObject.activeSelf);
		Assert.False(map.pagePoints[1].gameObject.activeSelf);
		Assert.False(map.pageLeftArrow.GetComponent<UIButton>().isEnabled);
		Assert.True(map.pageRightArrow.GetComponent<UIButton>().isEnabled);
		for (int p = 0; p < 2; ++p) {
			// An enemy's grandparent is its point, so the filter keeps the main target's enemies.
			// On both pages, every one of them shows the character that stageArrangements gives
			// that page.
			Assert.All(map.pagePoints[p].GetComponentsInChildren<StageSelectCharacter>(true).Where(c => c.transform.parent.parent.name.Contains("Target")),
				c => Assert.Equal(arrangements[p], c.characterIndex));
		}
	}

	[Fact]
	public void NewDistrictIsIntroducedOnArrival() {
		// A set isNewDistrict opens the popup for the district the map opens on, and the flag is
		// cleared.
		pdc.isNewDistrict = true;
		OpenMap(5);
		Assert.True(map.isShowingDistrict);
		Assert.Equal("District 1", map.lblDistrictName.text);
		Assert.False(PlayerDataController.instance.isNewDistrict);
	}

	[Fact]
	public void CatalogueParsesEveryStageAndDrawsAreaZeroOutsideTheGangs() {
		// Gangs 11 and 12 are skipped, and for every other gang a fresh catalogue is built and
		// checked.
		for (int gang = 0; gang < 14; ++gang) {
			if (gang == 11 || gang == 12) continue;
			pdc.gangIndex = gang;
			StageListingData.instance = null;
			var listing = StageListingData.instance;
			int[] arranged = pdc.stageArrangements;
			Assert.Equal(8, arranged.Length);
			// The eight arranged areas never include the player's own gang.
			Assert.DoesNotContain(gang, arranged);

			Stage recruitment = listing.GetStage(0);
			Assert.True(recruitment.isLeader);
			Assert.Equal(1, recruitment.area);
			// Single throws unless exactly one of the 14 characters has the recruitment stage's
			// name. The drawn character must lie outside the arrangement, 11, 12 and the player's
			// gang.
			int drawn = Enumerable.Range(0, 14).Single(i => CharacterListingData.instance.GetCharacterByIndex(i).characterName == recruitment.name);
			Assert.DoesNotContain(drawn, arranged.Concat(new[] { 11, 12, gang }));

			// Stages 1 to 40 form eight areas of five. Each stage takes its name from its area's
			// arranged character and its scene from the area number. Only an area's fifth stage is
			// a leader, and 41 is past the end.
			for (int n = 1; n <= 40; ++n) {
				Stage stage = listing.GetStage(n);
				Assert.Equal(n, stage.trueStageIndex);
				Assert.Equal(CharacterListingData.instance.GetCharacterByIndex(arranged[stage.area - 1]).characterName, stage.name);
				Assert.Equal("Stage" + stage.area, stage.sceneName);
				Assert.Equal(stage.areaIndex == 5, stage.isLeader);
			}
			Assert.Throws<IndexOutOfRangeException>(() => listing.GetStage(41));
		}
	}

	[Fact]
	public void EnemiesStrafeMoreWaitLessAndComboLongerFromAreaToArea() {
		Stage stage = StageListingData.instance.GetStage(17);
		// With five stages an area, stage 17 is the second stage of area 4.
		Assert.Equal((4, 2), (stage.area, stage.areaIndex));
		// With area 4 of 8 and index 2 of 5, the strafe chance is 0.3 + 0.25 + 0.08 = 0.63. The
		// delay is 2 − 0.7 − 0.24 = 1.06 and the max combo is 4. Floats are compared to four
		// decimal places.
		Assert.Equal(0.3f + 0.5f * 4 / 8 + 0.2f * 2 / 5, stage.strafeChance, 4);
		Assert.Equal(2f - 1.4f * 4 / 8 - 0.6f * 2 / 5, stage.delay, 4);
		Assert.Equal(3 + 1, stage.maxCombo);
	}

	[Fact]
	public void AmbiencePlaysTheStageSoundsAndDialogsLowerIt() {
		var ambience = new GameObject("GameAmbience").AddComponent<GameAmbience>();
		// For stage 11, Play sets three looping, playing sources in order: the scene clip, the
		// place clip and "Crowd".
		Stage crowded = StageListingData.instance.GetStage(11);
		ambience.Play(crowded);
		var sources = ambience.GetComponents<AudioSource>();
		Assert.Equal(new[] { "Scene_" + crowded.sceneType, "Place_" + crowded.placeType, "Crowd" }, sources.Select(s => s.clip.name));
		Assert.All(sources, s => Assert.True(s.isPlaying && s.loop));
		float crowdVolume = sources[2].volume;
		// relativeVolume scales the crowd source, so 0.1 leaves it at a tenth of its volume.
		ambience.relativeVolume = 0.1f;
		Assert.Equal(crowdVolume * 0.1f, sources[2].volume, 4);

		// Stage 1 stops the crowd source but keeps its scaled volume. With sfxState off, Play
		// leaves every source stopped.
		ambience.Play(StageListingData.instance.GetStage(1));
		Assert.False(sources[2].isPlaying);
		Assert.Equal(crowdVolume * 0.1f, sources[2].volume, 4);
		pdc.sfxState = false;
		ambience.Play(crowded);
		Assert.All(sources, s => Assert.False(s.isPlaying));
	}
}
