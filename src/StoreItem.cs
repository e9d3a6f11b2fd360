/*
 * Setting IsEnabled switches a store entry's BoxCollider and tints its labels, item sprite and own
 * background sprite grey when disabled or white when enabled.
 */
using UnityEngine;

public class StoreItem : MonoBehaviour {
    public UI2DSprite itemSprite;
    public UILabel valueLabel;
    public UILabel costLabel;
    private bool isEnabled;

    public bool IsEnabled {
        get {
            return isEnabled;
        }
        set {
            isEnabled = value;
            // Runs on every assignment, even if the value is unchanged, so tints are reapplied
            // each time.
            SetButtonEnabled(isEnabled);
        }
    }

    private void SetButtonEnabled(bool enabled) 
    {
        gameObject.GetComponent<BoxCollider>().enabled = enabled;
        if (!enabled) {
            costLabel.color = Color.gray;
            valueLabel.color = Color.gray;
            itemSprite.color = Color.gray;
            // Tints the sprite on this GameObject itself, separate from the assigned itemSprite.
            gameObject.GetComponent<UI2DSprite>().color = Color.gray;
        } else {
            costLabel.color = Color.white;
            valueLabel.color = Color.white;
            itemSprite.color = Color.white;
            gameObject.GetComponent<UI2DSprite>().color = Color.white;            
        }

    }
}
