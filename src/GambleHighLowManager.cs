/*
 * Runs a high-low card gamble for gold. Show sets up the table with a 1-gold stake. Each Bet takes
 * the stake from the running winnings when they cover it, or else from the player's gold, and
 * DealCards then shows a revealed card and enables the high and low buttons. Picking one draws and
 * flips the hidden card, and the flip callback runs CheckResult, which either raises the stake and
 * adds the reward or resets both. Coroutines are stopped and started by name, so a repeated call
 * restarts a sequence instead of running it twice, and winnings reach the player's gold only
 * through OnClickTakeWinnings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GambleHighLowManager : MonoBehaviour
{
    /// <summary>
    /// Number of seats at the table; the three per-seat arrays below are indexed by seat, so each
    /// needs at least this many entries.
    /// </summary>
    private const int MAX_TABLE_PLAYERS = 3;
    private const float INITIAL_CHANCE_OF_WINNING = 0.5f;
    private const float LOWEST_CHANCE_OF_WINNING = 0.2f;

    public GameObject nguiRoot;
    public GameObject scene;
    public UI2DSprite blackScreen;
    public GameObject blackScreenGlitch;
    public UILabel currentGoldLabel;
    public UILabel winningsLabel;
    public UILabel betLabel;
    public UILabel rewardLabel;
    public UILabel resultLabel;
    public UILabel betTakeWinButtonLabel;
    public GameObject betTakeWinButton;
    public GameObject highLowButton;
    public Collider highButtonCollider;
    public Collider lowButtonCollider;
    public UIWidget cardContainer;
    public PlayingCard cardRevealed;
    public PlayingCard cardHidden;
    public PlayingCard3D cardRevealed3D;
    public PlayingCard3D cardHidden3D;

    public Vector3[] playerTablePositions = new Vector3[MAX_TABLE_PLAYERS];
    public Vector3[] playerTableRotations = new Vector3[MAX_TABLE_PLAYERS];
    public AnimationClip[] playerTableAnimations = new AnimationClip[MAX_TABLE_PLAYERS];

    private List<MainMenuManager.MainMenuCharacter> mainMenuChars = new List<MainMenuManager.MainMenuCharacter>();
    private GameObject mainMenuShade;

    private bool isFirstBet = false;
    private bool betIsHigh;
    private bool isBetting; //True when we are not in a position to give players their winnings back.

    /// <summary>
    /// goldReward is always twice goldBet: Show, Win and Lose each recompute it right after
    /// changing goldBet, and Bet never changes goldBet.
    /// </summary>
    private int goldBet;
    private int goldReward;
    private int totalCashWinnings;
    private int totalGoldWinnings;
    private float chanceOfWinning;

    private bool willQuitGamble; //True if player is sure he wants to leave the table

    public void Show()
    {
        // Main menu focus stays off while the table is shown; HideCoroutine turns it back on after
        // a half-second wait.
        MainMenuManager.instance.canSetFocus = false;

        AudioManager.instance.play_sfx("Audio/SFX2.0/Gamble", Vector3.zero, 1.0f);

        // The shade is found by path once and cached; HideCoroutine uses this cached reference, so
        // Show must run before Hide.
        if (mainMenuShade == null) mainMenuShade = GameObject.Find("GachaManager/CenterAnchor/Background");
        mainMenuShade.gameObject.SetActive(true);

        nguiRoot.SetActive(true);
        scene.SetActive(true);

        MoveCharactersToTable();

        highLowButton.SetActive(false);
        betTakeWinButton.SetActive(true);
        betTakeWinButtonLabel.text = "CANCEL";

        // isFirstBet makes the first DealCards fade the card container in instead of clearing
        // cards from a previous round.
        isFirstBet = true;
        isBetting = false;
        goldBet = 1;
        goldReward = goldBet * 2;
        totalCashWinnings = 0;
        totalGoldWinnings = 0;

        currentGoldLabel.text = PlayerDataController.instance.gold.ToString();
        winningsLabel.text = totalGoldWinnings.ToString();
        betLabel.text = goldBet.ToString();
        rewardLabel.text = goldReward.ToString();
    }

    public void Hide()
    {
        // Stopping by name before starting by name restarts the hide sequence rather than running
        // two copies; name-based stopping only reaches coroutines started with the string
        // overload.
        StopCoroutine("HideCoroutine");
        StartCoroutine("HideCoroutine");
    }

    private IEnumerator HideCoroutine()
    {
        cardHidden.ResetCard();
        cardRevealed.ResetCard();
        cardContainer.gameObject.SetActive(false);

        cardHidden3D.ResetCard();
        cardRevealed3D.ResetCard();

        nguiRoot.SetActive(false);
        scene.SetActive(false);
        mainMenuShade.gameObject.SetActive(false);

        HeaderScript.instance.UpdateHeaderDisplay();

        ReturnCharactersToMainMenu();

        yield return new WaitForSeconds(0.5f);

        MainMenuManager.instance.canSetFocus = true;
    }

    private IEnumerator DealCards()
    {
        if (isFirstBet)
        {
            isFirstBet = false;

            cardContainer.gameObject.SetActive(true);
            cardContainer.alpha = 0.0f;
            TweenAlpha.Begin(cardContainer.gameObject, 0.5f, 1);
            yield return new WaitForSeconds(0.6f);
        }
        else
        {
            StopCoroutine("ClearCards");
            // Waits for the whole ClearCards sequence, about 2 seconds, so the new revealed value
            // is set only after the old cards are flipped and undealt.
            yield return StartCoroutine("ClearCards");
        }
        
        SetRevealedCardValue();

        cardRevealed3D.Deal();
        yield return new WaitForSeconds(0.2f);

        cardHidden3D.Deal();        
        yield return new WaitForSeconds(0.8f);

        RevealRevealedCard();
        yield return new WaitForSeconds(1.5f);

        // The colliders come back only at the end of the deal (0.2 + 0.8 + 1.5 seconds after the
        // value is set), so High or Low can't be picked before the revealed card is face up.
        highButtonCollider.enabled = true;
        lowButtonCollider.enabled = true;
    }

    private void SetRevealedCardValue()
    {
        // Random.Range with ints excludes the upper bound, so the draw is 1 to 52 and the
        // remainder is 0 to 12, each four times. The loop keeps only 4 to 10: a draw of 30 gives 4
        // and is kept, while 52 gives 0 and is drawn again.
        int value = Random.Range(1, 53) % 13; // Gets the value of the card (1 - 13), we removed the jokers
        while (value < 4 || value > 10) //We only want mid cases so 50% betting win chance
        { //greater than 10 would get 60% and less than 4 would get 40%
            value = Random.Range(1, 53) % 13;
        }
        if (value == 0)
        {
            value = 13; // 13 is for KING and 0 is for ACE
        }

        cardRevealed.SetCardValue(value);
        cardRevealed3D.SetCardValue(value);
    }

    private void SetHiddenCardValue()
    {
        // The revealed value is rejected before 0 is mapped to 13. The revealed card is always 4
        // to 10, so ties can't happen, and the hidden card is uniform over the other 12 ranks.
        // With a revealed 7, ranks 8 to 13 are 6 of 12, so high wins half the time; with a
        // revealed 4, high wins 9 of 12.
        int value = Random.Range(1, 53) % 13;
        while (value == cardRevealed.GetCardValue())
        {
            value = Random.Range(1, 53) % 13;
        }
        if (value == 0)
        {
            value = 13;
        }

        cardHidden.SetCardValue(value);
        cardHidden3D.SetCardValue(value);
    }

    private IEnumerator ClearCards()
    {
        // Both 2D cards flip at once, and the 3D cards flip 0.2 seconds apart. They are then
        // undealt in the reverse of their deal order.
        cardHidden.Flip(null);
        cardRevealed.Flip(null);
        cardHidden3D.Flip();

        yield return new WaitForSeconds(0.2f);
        cardRevealed3D.Flip();

        yield return new WaitForSeconds(0.6f);
        cardHidden3D.Undeal();
        yield return new WaitForSeconds(0.2f);
        cardRevealed3D.Undeal();

        yield return new WaitForSeconds(1f);
    }

    private void RevealRevealedCard()
    {
        cardRevealed.Flip(null);
        cardRevealed3D.Flip();
    }

    private void RevealHiddenCard()
    {
        // Only the hidden 2D card's flip gets a callback, so the result is checked when that flip
        // animation finishes.
        cardHidden.Flip(OnHiddenCardRevealed);
        cardHidden3D.Flip();
    }

    private void OnHiddenCardRevealed()
    {
        StopCoroutine("CheckResult");
        StartCoroutine("CheckResult");
    }

    private void Bet()
    {
        // When the winnings can't cover the stake, it comes from the player's gold; otherwise it
        // comes out of the winnings. Trace: stake 1 is paid from gold, a win gives winnings 2 and
        // stake 2, the next stake leaves winnings 0, and a win gives winnings 4 and stake 3.
        if (totalGoldWinnings < goldBet)
        {
            if (PlayerDataController.instance.gold < goldBet)
            {
                string content = "You need " + goldBet + " gold to bet";
                GamblePopupManager.instance.ShowGenericOKPopup("INSUFFICIENT GOLD", content, Color.yellow, 0.1f);
                // Returning here leaves every value unchanged, and no cards are dealt.
                return;
            }
            PlayerDataController.instance.gold -= goldBet;
            chanceOfWinning = INITIAL_CHANCE_OF_WINNING;
        }
        else
        {
            totalGoldWinnings -= goldBet;
            // Starts at 0.5 for a bet paid from gold and drops 0.05 for each bet paid from
            // winnings, so it reaches the 0.2 floor after six such bets.
            chanceOfWinning -= 0.05f;
            chanceOfWinning = Mathf.Clamp(chanceOfWinning, LOWEST_CHANCE_OF_WINNING, INITIAL_CHANCE_OF_WINNING);
        }
        // isBetting stays true until CheckResult ends; quitting in that window forfeits the
        // winnings.
        isBetting = true;
        currentGoldLabel.text = PlayerDataController.instance.gold.ToString();
        winningsLabel.text = totalGoldWinnings.ToString();
        resultLabel.gameObject.SetActive(false);
        betTakeWinButton.SetActive(false);
        highLowButton.SetActive(true);
        // High and Low grow the chosen button to 1.5, so the scale is reset for the new round.
        highButtonCollider.transform.localScale = Vector3.one;
        lowButtonCollider.transform.localScale = Vector3.one;
        highButtonCollider.enabled = false;
        lowButtonCollider.enabled = false;

        StopCoroutine("DealCards");
        StartCoroutine("DealCards");
    }

    private IEnumerator High()
    {
        betIsHigh = true;
        // Both colliders go off at once, so a second click can't restart the pick; the hidden
        // value is drawn 0.4 seconds before its card flips.
        highButtonCollider.enabled = false;
        lowButtonCollider.enabled = false;
        TweenScale.Begin(highButtonCollider.gameObject, 0.2f, Vector3.one * 1.5f);
        SetHiddenCardValue();
        yield return new WaitForSeconds(0.4f);
        RevealHiddenCard();
    }

    private IEnumerator Low()
    {
        betIsHigh = false;
        highButtonCollider.enabled = false;
        lowButtonCollider.enabled = false;
        TweenScale.Begin(lowButtonCollider.gameObject, 0.2f, Vector3.one * 1.5f);
        SetHiddenCardValue();
        yield return new WaitForSeconds(0.4f);
        RevealHiddenCard();
    }

    public void OnClickBet()
    {
        AudioManager.instance.play_sfx("Audio/SFX2.0/Cash pick-up large", Vector3.zero, 1.0f);
        Bet();
    }

    public void OnClickHigh()
    {
        AudioManager.instance.play_sfx("Audio/SFX2.0/Bet_High", Vector3.zero, 1.0f);
        StopCoroutine("High");
        StartCoroutine("High");
    }

    public void OnClickLow()
    {
        AudioManager.instance.play_sfx("Audio/SFX2.0/Bet_High", Vector3.zero, 1.0f);
        StopCoroutine("Low");
        StartCoroutine("Low");
    }

    public void OnClickTakeWinnings()
    {
        // The sound depends on whether anything was won, but only totalGoldWinnings is added to
        // the player's gold below.
        if (totalGoldWinnings > 0 || totalCashWinnings > 0)
        {
            AudioManager.instance.play_sfx("Audio/SFX2.0/Cash-Gold Medium", Vector3.zero, 1.0f);
        }
        else
        {
            AudioManager.instance.play_sfx("Audio/SFX2.0/Stats", Vector3.zero, 1.0f);
        }
        PlayerDataController.instance.gold += totalGoldWinnings;
        Hide();
    }

    private IEnumerator CheckResult()
    {
        // Comparisons are strict; SetHiddenCardValue never returns the revealed value, so one of
        // the two branches decides every high or low bet that isn't a win.
        if (betIsHigh && cardRevealed.GetCardValue() < cardHidden.GetCardValue())
        {
            Win();
        }
        else if (!betIsHigh && cardRevealed.GetCardValue() > cardHidden.GetCardValue())
        {
            Win();
        }
        else
        {
            Lose();
        }
        // The result shows for one second before the buttons return, and isBetting stays true
        // during this wait.
        yield return new WaitForSeconds(1f);

        betTakeWinButton.SetActive(true);

        if(totalGoldWinnings > 0)
        {
            betTakeWinButtonLabel.text = "TAKE WINNINGS";
        }
        else
        {
            betTakeWinButtonLabel.text = "CANCEL";
        }

        highLowButton.SetActive(false);

        isBetting = false;
    }

    private void Win()
    {
        // Win trace: with stake 3, reward 6 and winnings 1 after paying the stake, a win gives
        // winnings 7, stake 4 and reward 8.
        totalGoldWinnings += goldReward;
        goldBet++;
        goldReward = goldBet * 2;
        betLabel.text = goldBet.ToString("n0"); //Adds in commas
        rewardLabel.text = goldReward.ToString("n0");
        winningsLabel.text = totalGoldWinnings.ToString("n0");
        resultLabel.text = "WIN";
        resultLabel.gameObject.SetActive(true);
        resultLabel.transform.localScale = Vector3.zero;
        TweenScale.Begin(resultLabel.gameObject, 0.2f, Vector3.one);

        AudioManager.instance.play_sfx("Audio/SFX2.0/Cash-Gold Rare", Vector3.zero, 1.0f);
    }

    private void Lose()
    {
        // Lose resets the stake to 1 and clears the winnings; gold already taken from the player
        // for a stake is not returned.
        totalGoldWinnings = 0;
        goldBet = 1;
        goldReward = goldBet * 2;
        betLabel.text = goldBet.ToString();
        rewardLabel.text = goldReward.ToString();
        winningsLabel.text = totalGoldWinnings.ToString();
        resultLabel.text = "LOSE";
        resultLabel.gameObject.SetActive(true);
        resultLabel.transform.localScale = Vector3.zero;
        TweenScale.Begin(resultLabel.gameObject, 0.2f, Vector3.one);

        AudioManager.instance.play_sfx("Audio/SFX2.0/Bet_Lose", Vector3.zero, 1.0f);
    }

    private void MoveCharactersToTable()
    {
        // Holds the menu manager's own list. At most the first three characters are seated, and
        // character i uses entry i of each seat array.
        mainMenuChars = MainMenuManager.instance.mainMenuCharacters;

        for (int i = 0; i < MAX_TABLE_PLAYERS && i < mainMenuChars.Count; ++i)
        {
            mainMenuChars[i].gameObject.transform.position = playerTablePositions[i];
            mainMenuChars[i].gameObject.transform.eulerAngles = playerTableRotations[i];

            // Each clip is added once per character, keyed by its name, so showing the table again
            // doesn't add it twice.
            if (!mainMenuChars[i].animation.GetClip(playerTableAnimations[i].name))
            {
                mainMenuChars[i].animation.AddClip(playerTableAnimations[i], playerTableAnimations[i].name);
            }

            mainMenuChars[i].animation.CrossFade(playerTableAnimations[i].name);
        }
    }

    private void ReturnCharactersToMainMenu()
    {
        for (int i = 0; i < MAX_TABLE_PLAYERS && i < mainMenuChars.Count; ++i)
        {
            mainMenuChars[i].gameObject.transform.position = mainMenuChars[i].mainMenuPos;
            mainMenuChars[i].gameObject.transform.rotation = mainMenuChars[i].mainMenuRot;

            // Play with no clip name plays the character's default animation, replacing the table
            // animation started by the cross-fade.
            mainMenuChars[i].animation.Play();
        }
    }

    public void OnClickQuitGamble()
    {
        string content;
        // Cleared first so a Yes from an earlier popup can't carry over into this one.
        willQuitGamble = false;

        // The mid-bet warning takes priority over the winnings message.
        if (isBetting)
        {
            content = "You're in the middle of a bet\nyou cannot take your winnings if you quit now\nquit anyway?";
        }
        else if (totalGoldWinnings > 0)
        {
            content = "Are you sure you want to quit gambling\nand take your winnings?";
        }
        else
        {
            content = "Are you sure you want to quit gambling?";
        }

        // OnClickQuitGamblePopupYes only records the choice and hides the popup; leaving the table
        // is done in OnClickQuitGamblePopupClose, which checks that flag.
        GamblePopupManager.instance.ShowGenericYesNoPopup("CONFIRM EXIT", content, OnClickQuitGamblePopupYes, null, OnClickQuitGamblePopupClose, Color.yellow, 0.1f);
    }

    private void OnClickQuitGamblePopupYes()
    {
        willQuitGamble = true;
        GamblePopupManager.instance.HidePopup();
    }

    private void OnClickQuitGamblePopupClose()
    {
        if (willQuitGamble)
        {
            // Leaving mid-bet hides the table without crediting anything; otherwise
            // OnClickTakeWinnings adds totalGoldWinnings to the player's gold and then hides.
            if (isBetting)
            {
                Hide();
            }
            else
            {
                OnClickTakeWinnings();
            }
        }
    }
}
