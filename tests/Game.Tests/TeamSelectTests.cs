/*
 * Covers the first-run path: choosing a gang on the current select screen or the older icon
 * screen, then signing in. Each screen is a hand-built scene registered with Host, loaded with
 * Application.LoadLevel and driven by OnClick messages or direct calls. Builder lambdas store the
 * manager in a local that is set once LoadLevel has run the builder. Team cards share one shape,
 * read back through Sliders and NameLabel and compared with LeaderRatios of the expected
 * character.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Choosing a gang on the new and the old team select screens, and signing in.
public class TeamSelectTests : GameTest {
	/// <summary>
	/// Number of panels on the new screen, and so of team cards shown at once.
	/// </summary>
	const int PANELS = 3;

	public TeamSelectTests() {
		Host.RegisterScene("LoginScreen");
		Host.RegisterScene("MainMenu");
	}

	/// <summary>
	/// The four ratios come in the same order as a card's Stat0 to Stat3 sliders, so the arrays
	/// compare element by element.
	/// </summary>
	static float[] LeaderRatios(CharacterData cdata) {
		var types = new[] { CharacterData.StatType.Attack, CharacterData.StatType.Defence, CharacterData.StatType.Health, CharacterData.StatType.Stamina };
		return types.Select(cdata.GetCurrentLevelStatRatio).ToArray();
	}

	// A team card as the screens hold it: a "Stats" child with four sliders and a "Name" label.
	static GameObject TeamCard(GameObject parent, string name, bool active = true) {
		var card = Child(parent, name, active);
		var stats = Child(card, "Stats");
		for (int i = 0; i < 4; ++i) Child<UISlider>(stats, "Stat" + i);
		Child<UILabel>(card, "Name");
		return card;
	}

	/// <summary>
	/// GetComponentsInChildren skips inactive objects, so this reads a card only while it is
	/// active. Sliders come in hierarchy order, Stat0 first.
	/// </summary>
	static float[] Sliders(GameObject card) {
		return card.transform.FindChild("Stats").GetComponentsInChildren<UISlider>().Select(s => s.value).ToArray();
	}

	static string NameLabel(GameObject card) {
		return card.transform.FindChild("Name").GetComponent<UILabel>().text;
	}

	/// <summary>
	/// All twelve cards start inactive, and the manager decides which three become active and under
	/// which panel.
	/// </summary>
	CharacterSelectManagerV2 LoadNewScreen() {
		CharacterSelectManagerV2 manager = null;
		Host.RegisterScene("CharacterSelect", () => {
			var root = new GameObject("CharacterSelect");
			manager = root.AddComponent<CharacterSelectManagerV2>();
			manager.characterButtons = new List<GameObject>();
			manager.characterPanels = new List<GameObject>();
			manager.statBars = new List<GameObject>();
			for (int i = 0; i < 12; ++i) {
				var button = TeamCard(root, "Team" + i, false);
				button.AddComponent<CharacterSelectButtonScriptV2>().GangID = (Leader)i;
				manager.characterButtons.Add(button);
			}
			for (int i = 0; i < PANELS; ++i) manager.characterPanels.Add(Child(root, "Panel" + i));
			manager.characterSelectLabel = Child<UILabel>(root, "Header");
			manager.block = Child(root, "Block", false);
		});
		// The builder runs within LoadLevel, since callers use the returned manager straight away.
		Application.LoadLevel("CharacterSelect");
		return manager;
	}

	[Fact]
	public void NewScreenShowsTeamsFromTheDeviceIdAndAPickSavesTheLeaderAndLoadsLogin() {
		var manager = LoadNewScreen();
		// The device id starts with 3f (63): the panels hold teams 63 % 12 = 3 onwards.
		RunUntil(() => manager.characterSelectLabel.text == "Choose Your Team" && manager.statBars.All(b => NameLabel(b.transform.parent.gameObject) != ""));
		var shown = manager.characterButtons.Where(b => b.activeSelf).ToList();
		// Teams 3, 4 and 5 follow from the offset worked out above, and the first card sits under
		// Panel0.
		Assert.Equal(new[] { "Team3", "Team4", "Team5" }, shown.Select(b => b.name));
		Assert.Equal(manager.characterPanels[0].transform, shown[0].transform.parent);
		Assert.Equal("Passaro Family", NameLabel(shown[1]));
		// Team 4's card shows character 4's ratios, which differ from team 3's, so each card reads
		// its own leader.
		Assert.Equal(LeaderRatios(CharacterListingData.instance.GetCharacterByIndex(4)), Sliders(shown[1]));
		Assert.NotEqual(Sliders(shown[0]), Sliders(shown[1]));

		shown[1].SendMessage("OnClick");
		RunUntil(() => Application.loadedLevelName != "CharacterSelect");
		Assert.Equal("LoginScreen", Application.loadedLevelName);

		// Reloading prefs and catalogues shows the choice was saved: gang 4 and one member made
		// from character 4, who is also the default leader.
		Host.ReloadPrefs();
		ResetCatalogues();
		var pdc = PlayerDataController.instance;
		Assert.Equal(4, pdc.gangIndex);
		Assert.Single(pdc.kTeamMembers);
		Assert.Equal(CharacterListingData.instance.GetCharacterByIndex(4).characterName, pdc.GetMainMember.characterName);
		Assert.Equal(pdc.GetMainMember.uid, pdc.GetDefaultGangLeader().uid);
	}

	[Fact]
	public void OldScreenIconsKeepOneHighlightAndSelectPlaysAnAttackThenLoadsLogin() {
		CharacterSelectManager manager = null;
		GameObject select = null;
		Animation model = null;
		Host.RegisterScene("CharacterSelect", () => {
			var root = new GameObject("CharacterSelect");
			manager = root.AddComponent<CharacterSelectManager>();
			manager.dummy = Child(root, "Dummy");
			manager.characterIcons = new List<GameObject>();
			manager.characterDetails = new List<GameObject>();
			// Ten icons, each with an outline child and a details object. One Select button
			// carries two attack clips and two attack sounds.
			for (int i = 0; i < 10; ++i) {
				var icon = Child(root, "character_" + i);
				Child(icon, "outline");
				var details = Child(root, "Details" + i);
				icon.AddComponent<CharacterSelectButtonScript>().characterDetails = details;
				manager.characterIcons.Add(icon);
				manager.characterDetails.Add(details);
			}
			model = Child<Animation>(root, "Model");
			select = Child(root, "Select");
			var button = select.AddComponent<CharacterSelectButtonScript>();
			button.anim = model;
			// The clip names match the sound names, because the test checks that the model plays a
			// clip named after the sound being played. The two lists are in different orders.
			button.clips = new[] { new AnimationClip { name = "Jab", length = 0.8f }, new AnimationClip { name = "Uppercut", length = 0.8f } };
			var sound = select.AddComponent<SoundController>();
			sound.audioSource = select.AddComponent<AudioSource>();
			sound.attackSounds.Add(Resources.Load<AudioClip>("Audio/Attacks/Uppercut"));
			sound.attackSounds.Add(Resources.Load<AudioClip>("Audio/Attacks/Jab"));
		});
		Application.LoadLevel("CharacterSelect");
		Host.Tick();
		Assert.All(manager.characterDetails, d => Assert.False(d.activeSelf));

		// Clicking icon 2 and then icon 7 leaves only icon 7 outlined with its details shown and
		// sets gang 7.
		manager.characterIcons[2].SendMessage("OnClick");
		manager.characterIcons[7].SendMessage("OnClick");
		Assert.Equal(7, PlayerDataController.instance.gangIndex);
		Assert.False(manager.dummy.activeSelf);
		Assert.Equal(new[] { 7 }, Enumerable.Range(0, 10).Where(i => manager.characterDetails[i].activeSelf));
		Assert.Equal(new[] { 7 }, Enumerable.Range(0, 10).Where(i => manager.characterIcons[i].transform.FindChild("outline").gameObject.activeSelf));

		select.SendMessage("OnClick");
		var audio = select.GetComponent<AudioSource>();
		Assert.True(audio.isPlaying);
		Assert.True(model.IsPlaying(audio.clip.name));
		// A second Select click does not cut the attack short. After 0.7 s the screen is still up,
		// and only later does the login load, with character 7 as main member.
		select.SendMessage("OnClick");
		Host.Run(0.7f);
		Assert.Equal("CharacterSelect", Application.loadedLevelName);
		RunUntil(() => Application.loadedLevelName != "CharacterSelect");
		Assert.Equal("LoginScreen", Application.loadedLevelName);
		Assert.Equal(7, PlayerDataController.instance.GetMainMember.index);
	}

	/// <summary>
	/// The caller sets the number of player cards; all start inactive, and the screen shows the one
	/// for the player's gang.
	/// </summary>
	LoginManager LoadLogin(int sprites) {
		LoginManager login = null;
		Host.RegisterScene("LoginScreen", () => {
			var root = new GameObject("LoginScreen");
			login = root.AddComponent<LoginManager>();
			login.headerBlock = Child(root, "HeaderBlock", false);
			login.headerLabel = Child<UILabel>(root, "Header");
			login.fbButton = Child<UI2DSprite>(root, "FBButton").gameObject;
			login.orText = Child<UI2DSprite>(root, "Or").gameObject;
			login.cancelButton = Child<UI2DSprite>(root, "Cancel").gameObject;
			login.submitButton = Child<UI2DSprite>(root, "Submit").gameObject;
			login.submitButton.AddComponent<BoxCollider>();
			login.textBox = Child<UILabel>(root, "TextBox");
			var input = Child(root, "Input", false);
			input.AddComponent<BoxCollider>();
			login.textInput = input.AddComponent<UIInput>();
			login.textInput.label = login.textBox;
			login.textBoxBlock = Child(root, "TextBoxBlock", false);
			for (int i = 0; i < sprites; ++i) login.playerSprites.Add(TeamCard(root, "Player" + i, false));
		});
		Application.LoadLevel("LoginScreen");
		return login;
	}

	[Fact]
	public void SignInShowsTheLeaderTakesAPlainNameAndLeavesForMainMenu() {
		PlayerDataController.instance.gangIndex = 1;
		var login = LoadLogin(3);
		// Waits for the hint to finish typing, then half a second more for the rest of the screen.
		RunUntil(() => login.textBox.text == "Type Your Name Here");
		Host.Run(0.5f);
		Assert.Equal("Sign-in", login.headerLabel.text);
		Assert.False(login.headerBlock.activeSelf);
		// Gang 1 shows card 1 only, named "Project Mayhem", with the main member's stat ratios.
		var card = login.playerSprites[1];
		Assert.True(card.activeSelf);
		Assert.False(login.playerSprites[0].activeSelf);
		Assert.Equal("Project Mayhem", NameLabel(card));
		Assert.Equal(LeaderRatios(PlayerDataController.instance.GetMainMember), Sliders(card));
		Assert.True(login.submitButton.GetComponent<BoxCollider>().enabled);

		// The period, underscore and exclamation mark are dropped while letters, digits and spaces
		// stay: "Mr. Bob_Joe 2!" becomes "Mr BobJoe 2".
		login.textInput.Insert("Mr. Bob_Joe 2!");
		Assert.Equal("Mr BobJoe 2", login.textInput.value);

		// Hiding the items takes the input away, and the scene then moves to the main menu.
		login.HideLoginItems();
		Assert.False(login.textInput.gameObject.activeSelf);
		RunUntil(() => Application.loadedLevelName != "LoginScreen");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void TypingWhileTheHintIsTypedStopsItAndShowsTheName() {
		PlayerDataController.instance.gangIndex = 0;
		var login = LoadLogin(1);
		// Catches the hint after its first word. Typing ends the hint and shows the typed name. It
		// also hides the block, enables Submit and leaves no onChange handler.
		RunUntil(() => login.textBox.text == "Type");
		login.textInput.Insert("Al");
		Host.Run(2f);
		Assert.Equal("Al", login.textBox.text);
		Assert.False(login.textBoxBlock.activeSelf);
		Assert.True(login.submitButton.GetComponent<BoxCollider>().enabled);
		Assert.Empty(login.textInput.onChange);
	}
}
