using System;
using System.Collections.Generic;
using UnityEngine;

// The pose a team member takes in the main menu scene: one row per scene key (the first name of
// the gang leader whose HQ it is), one column per point of that scene, each a CharacterAnimationType
// name. So a character's pose depends on where it stands, not who it is.
public class MainMenuCharacterAnimationListingData {

	const string TEXTASSET_PATH = "TextAssets/MainMenuCharacterAnimationListing";

	static MainMenuCharacterAnimationListingData _instance = null;
	public static MainMenuCharacterAnimationListingData instance { get { return _instance ?? (_instance = new MainMenuCharacterAnimationListingData()); } set { _instance = value; } }

	Dictionary<string, MainMenuManager.CharacterAnimationType[]> _sceneAnimationMap = new Dictionary<string, MainMenuManager.CharacterAnimationType[]>();

	private MainMenuCharacterAnimationListingData () {
		Initialize();
	}

	// Row 0 is the header (sceneKey, then the point numbers); every later row is one scene.
	private void Initialize () {
		string[] lines = (Resources.Load(TEXTASSET_PATH) as TextAsset).text.Split('\n');
		for (int i = 1; i < lines.Length; ++i) {
			string[] row = lines[i].Split(',');
			MainMenuManager.CharacterAnimationType[] types = new MainMenuManager.CharacterAnimationType[row.Length - 1];
			for (int c = 1; c < row.Length; ++c) {
				types[c - 1] = (MainMenuManager.CharacterAnimationType)Enum.Parse(typeof(MainMenuManager.CharacterAnimationType), row[c]);
			}
			_sceneAnimationMap.Add(row[0], types);
		}
	}

	// pointIndex is the index into the scene's playerPositions (point "1" is index 0).
	public MainMenuManager.CharacterAnimationType GetCharacterAnimationType (string sceneKey, int pointIndex) {
		return _sceneAnimationMap[sceneKey][pointIndex];
	}
}
