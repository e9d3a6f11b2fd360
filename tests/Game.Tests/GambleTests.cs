/*
 * Drives the gold card gamble and the High/Low table through their managers, with the main menu
 * helpers inherited from MainMenuScreenTest. Gacha builds a nine-card manager, and Open starts a
 * gamble and answers the confirm popup with Yes. Table builds the High/Low table and its own
 * popup, then shows it. Several asserts set PlayerDataController.instance to null first, so that
 * pdc is read back from the save.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The card gamble and the High/Low table (Random is seeded by Host.Reset).
public class GambleTests : MainMenuScreenTest {
	GachaManager gacha;

	// The card pool: 0 gold, 1 cash and 4 a recruit are always dealt; the others grant a stat.
	void Gacha(int cost) {
		gacha = Built<GachaManager>("GachaManager");
		gacha.gachaGoldCost = cost;
		// Cards are picked by index: 0 gold, 1 cash, 4 a recruit and the rest stat cards. Each is
		// filled with blank widgets and linked back to the manager.
		for (int i = 0; i < 9; i++) {
			Card card = i == 0 ? Child<CardRewardGold>(gacha.cardContainer.gameObject, "Card0")
				: i == 1 ? Child<CardRewardCash>(gacha.cardContainer.gameObject, "Card1")
				: i == 4 ? Child<CardRewardCharacter>(gacha.cardContainer.gameObject, "Card4")
				: Child<CardRewardStat>(gacha.cardContainer.gameObject, "Card" + i);
			Fill(card);
			card.gachaManager = gacha;
			gacha.cards.Add(card);
		}
		((CardRewardGold)gacha.cards[0]).goldReward = 10;
		((CardRewardCash)gacha.cards[1]).cashReward = 25000;
		// The container stays hidden until a paid gamble opens it, and the low-gold test relies on
		// that.
		gacha.cardContainer.gameObject.SetActive(false);
		gacha.gameObject.SetActive(true);
	}

	void Open() {
		gacha.OnClickGacha();
		popup.OnClickYes();
		Host.Run(0.5f);
	}

	[Fact]
	public void GambleChargesTheCostOnceAndPaysTheChosenCard() {
		// With 20 gold and a cost of 7, gold drops to 13 once. Picking card 1 then turns four
		// cards face up and pays its 25000 cash on top of 0.
		Member(0);
		pdc.gold = 20;
		pdc.cash = 0;
		Gacha(7);

		Open();
		RunUntil(() => gacha.cards[1].cardCollider.enabled);
		Assert.Equal(13, pdc.gold);
		gacha.cards[1].OnClickCard();
		RunUntil(() => gacha.shadeCollider.enabled);

		Assert.Equal(4, gacha.cards.FindAll(c => c.cardContents.activeSelf).Count);
		Assert.Equal("RECEIVED CASH", gacha.headerLabel.text);
		PlayerDataController.instance = null;
		Assert.Equal(13, pdc.gold);
		Assert.Equal(25000, pdc.cash);
	}

	[Fact]
	public void RecruitCardAddsASavedMemberWithTwoUpgrades() {
		Member(0);
		// The main menu reloads its models for the new member.
		foreach (var cdata in CharacterListingData.instance.characterMap.Values) {
			var model = Host.Prefab(cdata.modelName);
			model.AddComponent<Animation>();
			Host.RegisterResource("Prefabs/MainMenuCharacters/MainMenu_" + cdata.modelName, model);
		}
		menu.playerPositions = new Transform[8];
		for (int i = 0; i < 8; i++) menu.playerPositions[i] = new GameObject("Point" + i).transform;
		menu.actionClips = new AnimationClip[System.Enum.GetValues(typeof(MainMenuManager.CharacterAnimationType)).Length];
		for (int i = 0; i < menu.actionClips.Length; i++) menu.actionClips[i] = new AnimationClip();
		Gacha(5);

		// The recruit card leads to a saved second member whose name is on the card and whose stat
		// upgrades add up to more than zero.
		Open();
		RunUntil(() => gacha.cards[4].cardCollider.enabled);
		gacha.cards[4].OnClickCard();
		RunUntil(() => gacha.shadeCollider.enabled);

		PlayerDataController.instance = null;
		Assert.Equal(2, pdc.GetTeamMembersCount);
		var recruit = pdc.GetMember(1);
		Assert.Equal(recruit.userName, gacha.cards[4].upperLabel.text);
		float upgrades = 0;
		foreach (CharacterData.StatType type in System.Enum.GetValues(typeof(CharacterData.StatType)))
			upgrades += recruit.GetStatUpgrade(type);
		Assert.True(upgrades > 0);
		Assert.Equal(2, menu.mainMenuCharacters.Count);
	}

	[Fact]
	public void TooLittleGoldForTheCostChargesNothing() {
		Member(0);
		// 6 gold is below the cost of 8, so nothing is charged, the popup names the cost and the
		// cards stay hidden.
		pdc.gold = 6;
		Gacha(8);

		Open();

		Assert.Equal(6, pdc.gold);
		Assert.Equal("You need 8 gold to open one", popup.LowerText.text);
		Assert.False(gacha.cardContainer.gameObject.activeSelf);
	}

	// The High/Low table with its own popup, beside the main menu's shade.
	GambleHighLowManager table;
	GamblePopupManager tablePopup;
	GameObject shade;

	void Table() {
		// A separate "GachaManager/CenterAnchor/Background" object acts as the shade that the
		// table switches on and off.
		shade = Child(Child(new GameObject("GachaManager"), "CenterAnchor"), "Background");
		tablePopup = Popup<GamblePopupManager>();
		table = Built<GambleHighLowManager>("HighLow");
		table.cardRevealed = Card2D("Revealed");
		table.cardHidden = Card2D("Hidden");
		table.cardRevealed3D = Card3D("Revealed3D");
		table.cardHidden3D = Card3D("Hidden3D");
		table.gameObject.SetActive(true);
		table.Show();
	}

	PlayingCard Card2D(string name) {
		var card = Child<PlayingCard>(table.cardContainer.gameObject, name);
		card.cardSprite = card.gameObject.AddComponent<UI2DSprite>();
		return card;
	}

	PlayingCard3D Card3D(string name) {
		var card = Child<PlayingCard3D>(table.scene, name);
		card.faceRenderer = card.gameObject.AddComponent<MeshRenderer>();
		return card;
	}

	static int Number(UILabel label) { return int.Parse(label.text); }

	[Fact]
	public void RightCallsDoubleTheWinningsWrongCallsLoseTheBetAndTakingPays() {
		pdc.gold = 20;
		Table();
		bool won = false, lost = false;
		// Plays up to 30 rounds until there has been a win, a loss and positive winnings. It calls
		// High whenever the revealed card is below 7.
		for (int round = 0; round < 30 && !(lost && won && Number(table.winningsLabel) > 0); round++) {
			int gold = pdc.gold, winnings = Number(table.winningsLabel), bet = Number(table.betLabel);
			table.OnClickBet();
			RunUntil(() => table.highButtonCollider.enabled);
			bool high = table.cardRevealed.GetCardValue() < 7;
			if (high) table.OnClickHigh(); else table.OnClickLow();
			RunUntil(() => table.betTakeWinButton.activeSelf);

			int revealed = table.cardRevealed.GetCardValue(), hidden = table.cardHidden.GetCardValue();
			bool right = high ? hidden > revealed : hidden < revealed;
			// The bet comes out of winnings when they cover it, otherwise out of gold. Starting
			// from winnings 0 and bet 1, gold drops by 1 and a right call leaves winnings at 2 and
			// the bet at 2. The next bet of 2 is then taken from winnings, and a right call makes
			// them 2 - 2 + 4 = 4. A wrong call clears the winnings and resets the bet to 1.
			int stake = winnings >= bet ? bet : 0;
			Assert.Equal(gold - (bet - stake), pdc.gold);
			Assert.Equal(right ? winnings - stake + 2 * bet : 0, Number(table.winningsLabel));
			Assert.Equal(right ? bet + 1 : 1, Number(table.betLabel));
			won |= right;
			lost |= !right;
		}
		Assert.True(won && lost);

		// Taking the winnings closes the table and saves gold equal to the balance before plus the
		// winnings shown.
		int before = pdc.gold, taken = Number(table.winningsLabel);
		table.OnClickTakeWinnings();
		Host.Run(1f);
		Assert.False(table.nguiRoot.activeSelf);
		PlayerDataController.instance = null;
		Assert.Equal(before + taken, pdc.gold);
	}

	[Fact]
	public void TheTableOpensAgainAfterAQuitAndDecliningTheQuitKeepsIt() {
		Table();
		// Quit asks through the table's own popup, shown with a yellow header. Yes closes the
		// table and the shade without leaving the main menu popup open.
		table.OnClickQuitGamble();
		Assert.Equal(Color.yellow, tablePopup.HeaderText.color);
		tablePopup.OnClickYes();
		Host.Run(0.5f);
		Assert.False(table.nguiRoot.activeSelf);
		Assert.False(popup.isShown);
		Assert.False(shade.activeSelf);

		// The next visit opens the table and its shade again.
		table.Show();
		Assert.True(shade.activeSelf && table.nguiRoot.activeSelf);
		// Answering No to a second quit keeps the table open.
		table.OnClickQuitGamble();
		tablePopup.OnClickNo();
		Host.Run(0.5f);
		Assert.True(table.nguiRoot.activeSelf);
	}
}
