/*
 * Drives the opening screen through a scene builder registered in the constructor. The builder's
 * options come from deleteAllData and gdapMode, so tests set those before loading. TapThroughTitle
 * waits until the tap label blinks, taps, and returns the scene that follows, which depends on the
 * saved player data. A second class checks saved preferences and the non-repeating random numbers
 * helper.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleScreenTests : GameTest {
	OpeningScreenScript script;
	/// <summary>
	/// Read by the scene builder when the scene loads, so a change affects only scenes loaded
	/// afterwards.
	/// </summary>
	bool deleteAllData, gdapMode;

	public TitleScreenTests() {
		Host.RegisterScene("OpeningScreen", () => {
			var root = new GameObject("OpeningScreen");
			script = root.AddComponent<OpeningScreenScript>();
			script.willSkipTutorial = false;
			script.willDeleteAllData = deleteAllData;
			script.isGDAPMode = gdapMode;
			script.tapLabel = Child<UI2DSprite>(root, "TapLabel");
			// The label starts invisible with its blink disabled, and the screen turns the blink
			// on when it accepts a tap.
			script.tapLabel.alpha = 0f;
			var blink = Child<BlinkLabel>(script.tapLabel.gameObject, "Blink");
			blink.sprite = script.tapLabel;
			blink.enabled = false;
			for (int i = 0; i < 3; ++i) {
				script.whiteNoiseImages.Add(Child(root, "WhiteNoise" + i, false));
				script.sceneImages.Add(Child(root, "Scene" + i, false));
			}
		});
		Host.RegisterScene("CharacterSelect");
		Host.RegisterScene("MainMenu");
	}

	string TapThroughTitle() {
		Application.LoadLevel("OpeningScreen");
		RunUntil(() => script.tapLabel.GetComponentInChildren<BlinkLabel>().enabled);
		// By then exactly one of the three scene images is showing.
		Assert.Single(script.sceneImages, g => g.activeSelf);
		Host.Click();
		RunUntil(() => Application.loadedLevelName != "OpeningScreen");
		return Application.loadedLevelName;
	}

	[Fact]
	public void FirstBootGoesToCharacterSelect() {
		Assert.Equal("CharacterSelect", TapThroughTitle());
		// The music clip is named after the last path segment, "Choose Team".
		Assert.Equal("Audio/BGM/Choose Team".Split('/').Last(), AudioManager.instance.bgmAudioSource.clip.name);
	}

	[Fact]
	public void SavedGangWithTeamGoesToMainMenu() {
		PlayerDataController.instance.gangIndex = 2;
		// Dropping the instance means the gang has to come back from the save rather than from
		// memory.
		PlayerDataController.instance = null;
		Assert.Equal("MainMenu", TapThroughTitle());
	}

	[Fact]
	public void TapBeforeTheLabelShowsDoesNothing() {
		// A tap one tick after loading, before the label blinks, is ignored for the next 1.5 s.
		Application.LoadLevel("OpeningScreen");
		Host.Tick();
		Host.Click();
		Host.Run(1.5f);
		Assert.Equal("OpeningScreen", Application.loadedLevelName);
	}

	[Fact]
	public void DeleteAllDataWipesTheSaveAndTutorialFlagFollowsTheScene() {
		PlayerDataController.instance.gangIndex = 2;
		PlayerDataController.instance.isTutorial = false;
		// Both flags are read when the scene loads. One tick later the gang is -1, the tutorial is
		// back on and GDAP mode is set.
		deleteAllData = gdapMode = true;
		Application.LoadLevel("OpeningScreen");
		Host.Tick();
		Assert.Equal(-1, PlayerDataController.instance.gangIndex);
		Assert.True(PlayerDataController.instance.isTutorial);
		Assert.True(PlayerDataController.instance.isGDAPMode);
	}

	[Fact]
	public void SkipButtonOnTheOtherTitleLeavesOnceLoaded() {
		Host.RegisterScene("Title", () => {
			var root = new GameObject("Title");
			var controller = root.AddComponent<OpeningScreenController>();
			Child<Camera>(root, "Camera");
			controller.backgroundList.Add(Child(root, "Background", false));
			controller.title = Child(root, "TitleText");
			controller.title.AddComponent<Rigidbody>().isKinematic = true;
			controller.shade = Child<UI2DSprite>(root, "Shade");
			controller.indicator = Child<UI2DSprite>(root, "Indicator");
			controller.loadPercent = Child<UI2DSprite>(root, "LoadPercent");
			Child<OpeningScreenButtonController>(root, "SkipButton");
		});
		Application.LoadLevel("Title");
		// Found right after loading, before any tick.
		var skip = GameObject.Find("SkipButton");
		Host.Tick();
		// A skip during the opening fade goes nowhere, and the scene is still up after 1.2 s.
		skip.SendMessage("OnClick");
		Host.Run(1.2f);
		Assert.Equal("Title", Application.loadedLevelName);

		// Once the shade has faded out, a skip clears the title's kinematic flag within 0.15 s and
		// then leads to CharacterSelect.
		RunUntil(() => GameObject.Find("Shade").GetComponent<UI2DSprite>().alpha <= 0f);
		Host.Tick();
		var title = GameObject.Find("TitleText");
		skip.SendMessage("OnClick");
		Host.Run(0.15f);
		Assert.False(title.GetComponent<Rigidbody>().isKinematic);
		RunUntil(() => Application.loadedLevelName != "Title");
		Assert.Equal("CharacterSelect", Application.loadedLevelName);
	}
}

public class SaveRulesTests : GameTest {
	[Fact]
	public void SaveDataSurvivesARestartAndDeleteAllWipesIt() {
		// An int, a float and a string holding a comma and a line break all survive a prefs
		// reload. An unknown key reads as "".
		SaveData.instance.SetInt("A", 7);
		SaveData.instance.SetFloat("B", 1.5f);
		SaveData.instance.SetString("C", "text, with\nbreaks");
		Host.ReloadPrefs();
		ResetCatalogues();
		Assert.Equal(7, SaveData.instance.GetInt("A"));
		Assert.Equal(1.5f, SaveData.instance.GetFloat("B"));
		Assert.Equal("text, with\nbreaks", SaveData.instance.GetString("C"));
		Assert.Equal("", SaveData.instance.GetString("missing"));

		// After DeleteAll and a reload, the int reads 0 and the string "".
		SaveData.instance.DeleteAll();
		Host.ReloadPrefs();
		Assert.Equal(0, SaveData.instance.GetInt("A"));
		Assert.Equal("", SaveData.instance.GetString("C"));
	}

	[Fact]
	public void RandomNonRepeatingNumbersKeepTheirBoundsAndExclusions() {
		// From 0 to 13 without 11, 12 and 4 come the other eleven numbers, once each in some
		// order. A range ending below its start gives none, and equal ends give that one number.
		var numbers = StaticUtilities.GetRandomNonRepeatingNumbers(0, 13, 11, 12, 4);
		Assert.Equal(Enumerable.Range(0, 14).Except(new[] { 11, 12, 4 }).OrderBy(i => i), numbers.OrderBy(i => i));
		Assert.Empty(StaticUtilities.GetRandomNonRepeatingNumbers(0, -1));
		Assert.Equal(new List<int> { 5 }, StaticUtilities.GetRandomNonRepeatingNumbers(5, 5));
	}
}
