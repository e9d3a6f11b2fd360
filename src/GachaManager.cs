/*
 * Runs a card draw paid for in gold. A confirmation popup comes first, and if the player has
 * enough gold the cost is deducted and four face-down cards are dealt to pick from. Each popup's
 * button callback only sets a flag, and the popup's close callback does the real work, so nothing
 * happens on a plain close. SetCardOrder fills cardOrder, and the dealing animation, FlipAll and
 * the colliders all reach cards through it. The public fade, hide and reward-detail methods drive
 * the screen after a pick.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaManager : MonoBehaviour
{
    /// <summary>
    /// This is the size of cardOrder. AnimateShowCards reads cardOrder[0] to [3] directly, so fewer
    /// than four entries would break the deal.
    /// </summary>
    const int TOTAL_CARDS_SHOWN = 4;

    PlayerDataController _playerDataController;
    protected PlayerDataController playerDataController
    {
        get { return _playerDataController ?? (_playerDataController = PlayerDataController.instance); }
    }

    GenericPopupManager _genericPopup;
    protected GenericPopupManager genericPopup
    {
        get { return _genericPopup ?? (_genericPopup = GenericPopupManager.instance); }
    }

    public enum GachaType
    {
        Gold,
        Cash,
        RandomStat,
        Character
    };

    public int gachaGoldCost;
    public int goldReward;
    public int cashReward;
    public float statReward;

    public List<Card> cards = new List<Card>();
    /// <summary>
    /// Holds positions in cards, refilled on every draw. Only these cards are shown, dealt, flipped
    /// and made clickable.
    /// </summary>
    List<int> cardOrder = new List<int>();

    public UIWidget cardContainer;
    public UIWidget background;
    
    public UIWidget pickACardBg;
    public UIWidget cardRewardBg;

    public GameObject pickCardLabel;

    public UILabel headerLabel;
    public UILabel bodyLabel;

    public BoxCollider shadeCollider;

    /// <summary>
    /// Set by a button callback and read, then cleared, by the matching close callback. A close
    /// without that click does nothing.
    /// </summary>
    bool didClickYes;
    bool didClickStore;

    public Vector3 defaultCardPos;

    /// <summary>
    /// Returns true when gold covers the cost, so 500 gold against a cost of 500 passes. Otherwise
    /// it opens the insufficient-gold popup and returns false without charging.
    /// </summary>
    bool CheckIfCanApplyReward()
    {
        if (playerDataController.gold >= gachaGoldCost)
        {
            return true;
        }
        else
        {
            GenericPopupManager.instance.ShowInsufficientCashPopup("You need " + gachaGoldCost + " gold to open one", OnClickInsufficientGoldOK, OnClickInsufficientGoldStore, OnCloseInSufficientGoldPopup);
            return false;
        }
    }

    public void OnClickGacha()
    {
        genericPopup.ShowGamblePopup("gamble for " + gachaGoldCost + " gold and get a chance to win\n" +
        "gold, cash, random stat, or a character", OnClickOpenGacha, OnClickConfirmationPopupClosed);

        AudioManager.instance.play_sfx("Audio/SFX2.0/Gamble", Vector3.zero, 1f);
    }

    void OnClickOpenGacha()
    {
        didClickYes = true;
        genericPopup.HidePopup();
    }

    void OnClickConfirmationPopupClosed()
    {
        // Only proceeds after a yes click. The flag is cleared whether or not the gold check
        // passed, so the next close starts fresh.
        if(didClickYes)
        {
            if(CheckIfCanApplyReward())
            {
                playerDataController.gold -= gachaGoldCost;
                HeaderScript.instance.UpdateCash();
                ShowCards();
            }
            didClickYes = false;
        }
    }

    public void OnClickInsufficientGoldOK()
    {
        GenericPopupManager.instance.HidePopup();
    }

    public void OnClickInsufficientGoldStore()
    {
        GenericPopupManager.instance.HidePopup();
        didClickStore = true;
    }

    public void OnCloseInSufficientGoldPopup()
    {
        // The store opens only after the popup has closed, and only if the store button was the
        // one clicked.
        if(didClickStore)
        {
            MainMenuManager.instance.storePopUp.SetActive(true);
            MainMenuManager.instance.ShowGold();
            didClickStore = false;
        }
    }

    /// <summary>
    /// Resets the screen to the pick state. The container and backdrop start transparent so
    /// AnimateShowCards can fade them in, the reward backdrop and labels are hidden, and every card
    /// is reset to defaultCardPos.
    /// </summary>
    public void ShowCards()
    {
        cardContainer.transform.localScale = Vector3.one;
        cardContainer.gameObject.SetActive(true);
        background.gameObject.SetActive(true);
        pickACardBg.gameObject.SetActive(true);
        cardRewardBg.gameObject.SetActive(false);

        cardContainer.alpha = 0;
        background.alpha = 0;
        pickACardBg.alpha = 1;
        shadeCollider.enabled = false;

        headerLabel.gameObject.SetActive(false);
        bodyLabel.gameObject.SetActive(false);

        TweenAlpha.Begin(pickCardLabel, 0.5f, 1);

        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].ResetCard(defaultCardPos);
        }

        StartCoroutine(AnimateShowCards());
    }

    /// <summary>
    /// Fades the chosen cards in, then deals them in three 0.3-second steps. Cards 1 to 3 of
    /// cardOrder move to x -100, then cards 2 and 3 move on to 96, then card 3 moves on to 296.
    /// Card 0 stays where it started, and each later card ends one slot further right.
    /// </summary>
    IEnumerator AnimateShowCards()
    {
        SetCardOrder();

        TweenAlpha.Begin(cardContainer.gameObject, 0.3f, 1);
        TweenAlpha.Begin(background.gameObject, 0.3f, 0.8f);
        

        for (int i = 0; i < cardOrder.Count; i++)
        {
            cards[cardOrder[i]].gameObject.SetActive(true);
            TweenAlpha.Begin(cards[cardOrder[i]].gameObject, 0.3f, 1);
        }

        AudioManager.instance.play_sfx("Audio/SFX2.0/Card deal", Vector3.zero, 1f);

        yield return new WaitForSeconds(0.3f);

        AudioManager.instance.play_sfx("Audio/SFX2.0/Card deal", Vector3.zero, 1f);

        TweenPosition.Begin(cards[cardOrder[1]].gameObject, 0.3f, new Vector3(-100, -17, 0));
        TweenPosition.Begin(cards[cardOrder[2]].gameObject, 0.3f, new Vector3(-100, -17, 0));
        TweenPosition.Begin(cards[cardOrder[3]].gameObject, 0.3f, new Vector3(-100, -17, 0));
        
        yield return new WaitForSeconds(0.3f);
        
        AudioManager.instance.play_sfx("Audio/SFX2.0/Card deal", Vector3.zero, 1f);
        
        TweenPosition.Begin(cards[cardOrder[2]].gameObject, 0.3f, new Vector3(96, -17, 0));
        TweenPosition.Begin(cards[cardOrder[3]].gameObject, 0.3f, new Vector3(96, -17, 0));
        
        yield return new WaitForSeconds(0.3f);
        
        AudioManager.instance.play_sfx("Audio/SFX2.0/Card deal", Vector3.zero, 1f);
        
        TweenPosition.Begin(cards[cardOrder[3]].gameObject, 0.3f, new Vector3(296, -17, 0));

        yield return new WaitForSeconds(0.3f);

        // Colliders turn on only after the last move has had time to finish, so no card can be
        // picked mid-deal.
        for (int i = 0; i < cardOrder.Count; i++)
        {
            cards[cardOrder[i]].cardCollider.enabled = true;
        }
    }

    /// <summary>
    /// Three slots are fixed to cards 0, 1 and 4. The fourth comes from one weighted roll: up to
    /// 0.25 gives 2, up to 0.35 gives 3, up to 0.45 gives 5, up to 0.7 gives 6, up to 0.85 gives 7,
    /// and anything above gives 8. For example, a roll of 0.5 picks card 6.
    /// </summary>
    void SetCardOrder()
    {
        int[] cardIndexes = new int[TOTAL_CARDS_SHOWN];
        
        cardIndexes[0] = 0;
        cardIndexes[1] = 1;
        cardIndexes[2] = 4;

        float roll = Random.value;
        if (roll <= 0.25f)
        {
            cardIndexes[3] = 2;
        }
        else if (0.25f < roll && roll <= 0.35f)
        {
            cardIndexes[3] = 3;
        }
        else if (0.35f < roll && roll <= 0.45f)
        {
            cardIndexes[3] = 5;
        }
        else if (0.45f < roll && roll <= 0.7f)
        {
            cardIndexes[3] = 6;
        }
        else if (0.7f < roll && roll <= 0.85f)
        {
            cardIndexes[3] = 7;
        }
        else if (0.85f < roll)
        {
            cardIndexes[3] = 8;
        }
        
        cardOrder.Clear();
        // The returned numbers are used as positions in cardIndexes, so they set the order in
        // which the four chosen cards enter cardOrder.
        List<int> randoms = StaticUtilities.GetRandomNonRepeatingNumbers(0, cardIndexes.Length - 1);

        for (int i = 0; i < cardIndexes.Length; i++)
        {
            cardOrder.Add(cardIndexes[randoms[i]]);
        }
        
    }
    
    public IEnumerator HideCards()
    {
        TweenAlpha.Begin(cardContainer.gameObject, 0.2f, 0);
        TweenAlpha.Begin(background.gameObject, 0.2f, 0);

        yield return new WaitForSeconds(0.2f);

        cardContainer.gameObject.SetActive(false);
        background.gameObject.SetActive(false);
    }

    public void HideCardsExceptSelectedCard(Card selectedCard)
    {
        TweenAlpha.Begin(pickCardLabel, 0.3f, 0);
        TweenAlpha.Begin(pickACardBg.gameObject, 0.3f, 0);
        
        // Loops over every card in the list, not just those in cardOrder.
        for (int i = 0; i < cards.Count; i++)
        {
            if(selectedCard == cards[i] )
                continue;
            else
            {
                TweenAlpha.Begin(cards[i].gameObject, 0.3f, 0);
            }
        }
    }

    public void FadePickACardBg(float alpha)
    {
        TweenAlpha.Begin(pickACardBg.gameObject, 0.3f, alpha);
    }

    public void FadeCardRewardBg(float alpha)
    {
        // The object is activated first because ShowCards leaves this backdrop inactive.
        cardRewardBg.gameObject.SetActive(true);
        TweenAlpha.Begin(cardRewardBg.gameObject, 0.3f, alpha);
    }

    public void FlipAll()
    {
        for (int i = 0; i < cardOrder.Count; i++)
        {
            cards[cardOrder[i]].Flip();
        }
    }

    public void ShowRewardDetails(string header, string body)
    {
        headerLabel.text = header;
        bodyLabel.text = body;

        headerLabel.alpha = 0;
        bodyLabel.alpha = 0;
        
        headerLabel.gameObject.SetActive(true);
        bodyLabel.gameObject.SetActive(true);

        TweenAlpha.Begin(headerLabel.gameObject, 0.2f, 1);
        TweenAlpha.Begin(bodyLabel.gameObject, 0.2f, 1);
    }

    public void OnClickClose()
    {
        // Stopping by name before starting again keeps repeated close clicks from running two fade
        // sequences at once.
        StopCoroutine("HideCards");
        StartCoroutine("HideCards");
        AudioManager.instance.stop_allsfx();
        AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);

    }
}
