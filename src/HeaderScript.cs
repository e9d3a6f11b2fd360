/*
 * Keeps a header display in step with player data: team name, cash, gold, level and an XP bar that
 * is animated by tweening a panel's clip offset. UpdateHeaderDisplay runs each time the header is
 * enabled and can be called again after the data changes. The first instance to start becomes the
 * static instance, and it clears that reference when destroyed.
 */
using UnityEngine;
using System.Collections;

public class HeaderScript : MonoBehaviour
{
    public static HeaderScript instance;

    public GameObject root;
    public UILabel teamName;
    public UILabel cash;
    public UILabel gold;
    public UILabel userLevelLabel;
    public UIPanel xpBarForeground;
    public Collider cashCollider;
    public Collider goldCollider;
    public Collider bonusStatsCollider;

    private PlayerDataController _playerDataController;
    protected PlayerDataController playerDataController
    {
        get
        {
            // Looked up once and then cached, so PlayerDataController.instance must exist before
            // the first header update.
            return _playerDataController ?? (_playerDataController = PlayerDataController.instance);
        }
    }
    
    private Vector2 xpBarClipOffest = Vector2.zero;

    void Start()
    {
        if(!instance)
        {
            instance = this;
        }
    }
    
    void OnDestroy()
    {
        if(instance == this)
            instance = null;
    }

    void OnEnable()
    {
        UpdateHeaderDisplay();
    }

    /// <summary>
    /// Call this to actually update the values for this header with the current data
    /// </summary>
    public void UpdateHeaderDisplay()
    {
        teamName.text = NameListingData.instance.GetTeamName(playerDataController.gangIndex);
        UpdateCash();
        UpdateEXP();
    }

    public void UpdateCash()
    {
        int c = playerDataController.cash;
        int g = playerDataController.gold;
        // Zero and negative values use plain ToString because the ### format turns zero into an
        // empty string; for example, 1234567 shows as 1,234,567.
        cash.text = (c <= 0 ? c.ToString() : c.ToString("###,###,###"));
        gold.text = (g <= 0 ? g.ToString() : g.ToString("###,###,###")); ;
    }

    public void UpdateEXP()
    {
        // Stopping by name first means a repeated call restarts the coroutine instead of running a
        // second copy.
        StopCoroutine("UpdateEXPCoroutine");
        StartCoroutine("UpdateEXPCoroutine");
    }

    IEnumerator UpdateEXPCoroutine()
    {
        yield return new WaitForEndOfFrame();
        
        float xpBarViewSize = xpBarForeground.GetViewSize().x;
        // The offset runs from -width (empty) to 0 (full); for example, width 200 at ratio 0.25
        // gives 50 - 200 = -150.
        float xpBarOffset = (playerDataController.currentExpRatio * xpBarViewSize) - xpBarViewSize;
        
        // The tween always starts from empty, and iTween calls FillXPBar by name with each value.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", -xpBarViewSize,
            "to", xpBarOffset,
            "time", 0.5f,
            "easetype", iTween.EaseType.spring,
            "onupdate", "FillXPBar"));
        
        userLevelLabel.text = playerDataController.userLevel.ToString();
    }

    void FillXPBar(float amount)
    {
        // Only x changes, so the y of the stored offset stays zero.
        xpBarClipOffest.x = amount;
        xpBarForeground.clipOffset = xpBarClipOffest;
    }

    public void EnableHeaderItems(bool enabled)
    {
        root.SetActive(enabled);
    }

    public void EnableHeaderButtons(bool enabled)
    {
        // Turning off the colliders blocks clicks on these items but leaves them visible, unlike
        // EnableHeaderItems.
        cashCollider.enabled = enabled;
        goldCollider.enabled = enabled;
        bonusStatsCollider.enabled = enabled;
    }
}
