// The start: does the engine's part for the title screen. It registers the OpeningScreen scene
// (the objects OpeningScreenScript needs), loads it, runs frames, taps once the tap label is
// showing, and prints the log and each scene change until the title screen has been left.
using System;
using System.Collections.Generic;
using UnityEngine;

static class Program {
	static int Main() {
		Host.Reset();
		Host.onLog += line => Console.WriteLine("[" + Time.time.ToString("0.00") + "] " + line);
		Host.onLevelLoaded += scene => Console.WriteLine("== scene: " + scene);
		Host.RegisterScene("OpeningScreen", BuildOpeningScreen);
		Host.RegisterScene("CharacterSelect");
		Host.RegisterScene("LoginScreen");
		Host.RegisterScene("MainMenu");

		UI2DSprite tapLabel = null;
		Host.onLevelLoaded += scene => { if (scene == "OpeningScreen") tapLabel = UnityEngine.Object.FindObjectOfType<OpeningScreenScript>().tapLabel; };
		Application.LoadLevel("OpeningScreen");

		bool tapped = false;
		for (int frame = 0; frame < 60 * 30 && Application.loadedLevelName == "OpeningScreen"; ++frame) {
			if (!tapped && tapLabel != null && tapLabel.alpha >= 1f) {
				Console.WriteLine("-- tap");
				Host.Click(new Vector3(Screen.width / 2, Screen.height / 2, 0));
				tapped = true;
			}
			Host.Tick();
		}
		PlayerPrefs.Save();
		Console.WriteLine("== left the title screen for " + Application.loadedLevelName);
		return Application.loadedLevelName == "OpeningScreen" ? 1 : 0;
	}

	static void BuildOpeningScreen() {
		var root = new GameObject("OpeningScreen");
		var script = root.AddComponent<OpeningScreenScript>();
		var tapLabel = new GameObject("TapLabel").AddComponent<UI2DSprite>();
		tapLabel.transform.parent = root.transform;
		tapLabel.alpha = 0f;
		var blink = new GameObject("Blink").AddComponent<BlinkLabel>();
		blink.transform.parent = tapLabel.transform;
		blink.sprite = tapLabel;
		blink.enabled = false;
		script.tapLabel = tapLabel;
		for (int i = 0; i < 3; ++i) {
			script.whiteNoiseImages.Add(Child(root, "WhiteNoise" + i));
			script.sceneImages.Add(Child(root, "Scene" + i));
		}
	}

	static GameObject Child(GameObject root, string name) {
		var go = new GameObject(name);
		go.transform.parent = root.transform;
		go.SetActive(false);
		return go;
	}
}
