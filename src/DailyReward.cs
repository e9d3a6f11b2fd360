/*
 * Base for one daily reward slot. It holds inspector-set UI references, finds the
 * DailyRewardManager by object name at Start, and switches between enabled and disabled visuals,
 * box colour, and claim or collected state. ApplyReward does nothing here; the cash and gold
 * subclasses override it and read drm.
 */
using UnityEngine;

public class DailyReward : MonoBehaviour {

    [SerializeField]
    protected UI2DSprite rewardBox;

    [SerializeField]
    protected GameObject rewardEnabled, rewardDisabled;

    [SerializeField]
    protected UILabel rewardCollected;

    [SerializeField]
    protected Collider rewardCollectedCollider;

    /// <summary>
    /// Assigned in Start, so subclass ApplyReward calls need Start to have run first.
    /// </summary>
    protected DailyRewardManager drm;

    PlayerDataController _pdataController;
    protected PlayerDataController pdataController {
        get {
            return _pdataController ?? (_pdataController = PlayerDataController.instance);
        }
    }

    void Start() {
		drm = GameObject.Find("DailyRewardManager").GetComponent<DailyRewardManager>();
    }

    /// <summary>
    /// The two objects are always set to opposite states, so exactly one of them is shown.
    /// </summary>
    public void EnableReward(bool enabled) {
        rewardEnabled.SetActive(enabled);
        rewardDisabled.SetActive(!enabled);
    }

    public void ChangeBoxColor(Color32 color) {
        rewardBox.color = color;
    }

    public void SetCollected() {
        rewardCollected.text = "COLLECTED";
        // Disabling the collider stops a collected reward from being clicked again; SetClaim turns
        // it back on.
        rewardCollectedCollider.enabled = false;
    }

    public void SetClaim() {
        rewardCollected.text = "CLAIM";
        rewardCollectedCollider.enabled = true;
    }

    public virtual void ApplyReward() {

    }
}
