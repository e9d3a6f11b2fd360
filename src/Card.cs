/*
 * A gacha card that flips between its back and front sprites with a two-part rotation tween.
 * Clicking marks it selected and asks the gacha manager to FlipAll. Once a flip finishes, the
 * selected card has the manager hide the other cards and fade in the reward background. It then
 * runs ScaleUpAndMoveCenter, which subclasses override for their own sound and reward text, and
 * which finally enables the manager's shade collider. ResetCard returns the card to a hidden,
 * face-down default.
 */
using UnityEngine;
using System.Collections;

public class Card : MonoBehaviour {
	public GachaManager gachaManager;
	public UI2DSprite cardSprite;
	public Sprite cardFront;
    public Sprite cardBack;
    public GameObject cardContents;
    public Collider cardCollider;

    public UILabel upperLabel;
    public UILabel lowerLabel;

    /// <summary>
    /// Toggled on every flip; subclasses ignore clicks on a card that is already face up.
    /// </summary>
    protected bool isFlippedUp;
    /// <summary>
    /// Set only on the clicked card; only it gets the raised depth and the centring sequence.
    /// </summary>
    protected bool isSelected;

    PlayerDataController _playerDataController;
    protected PlayerDataController playerDataController {
        get {
            return _playerDataController ?? (_playerDataController = PlayerDataController.instance);
        }
    }

    GenericPopupManager _genericPopup;
    protected GenericPopupManager genericPopup {
        get {
            return _genericPopup ?? (_genericPopup = GenericPopupManager.instance);
        }
    }

    public virtual void OnClickCard() {
        isSelected = true;
        gachaManager.FlipAll();
        AudioManager.instance.play_sfx("Audio/SFX2.0/Card deal", Vector3.zero, 1f);
    }

    public void Flip() {
		StartCoroutine("FlipCoroutine");
	}
	
	IEnumerator FlipCoroutine() {
        // Toggled before the tween so that the sprite swap at the edge-on point shows the new
        // side.
        isFlippedUp = !isFlippedUp;

        // Disabled so the card cannot be clicked again while it rotates.
        cardCollider.enabled = false;
        Quaternion rot = Quaternion.Euler(0, 90f, 0);
        Quaternion halfRot = Quaternion.Euler(0, 180f, 0);

        TweenRotation.Begin(gameObject, 0.3f, rot);
        yield return new WaitForSeconds(0.3f);
        if (isFlippedUp) {
            cardSprite.sprite2D = cardFront;
            if (isSelected) {
                // Depth 13 draws the selected card above the others, which stay at 12.
                cardSprite.depth = 13;
            }
            cardContents.SetActive(true);
        }
        else {
            cardSprite.sprite2D = cardBack;
            cardSprite.depth = 12;
            cardContents.SetActive(false);
        }
        TweenRotation.Begin(gameObject, 0.3f, halfRot);

        // 0.8 seconds covers the 0.3-second second half of the tween plus a pause before the
        // selected card moves.
        yield return new WaitForSeconds(0.8f);
        if (isSelected) {
            gachaManager.HideCardsExceptSelectedCard(this);
            gachaManager.FadeCardRewardBg(1f);
            // Yielding on the nested coroutine makes this flip end only after the centring
            // sequence finishes.
            yield return StartCoroutine("ScaleUpAndMoveCenter");

        }
	}

    protected virtual IEnumerator ScaleUpAndMoveCenter() {
        AudioManager.instance.play_sfx("Audio/SFX2.0/Card reveal", Vector3.zero, 1f);

        // The card moves to a fixed local position while rotating from 180 back to 0. It then
        // turns through 90 to 180, so it finishes facing the same way as after the flip.
        TweenPosition.Begin(gameObject, 0.3f, new Vector3(-136f, -17f, 0 ));
        TweenRotation.Begin(gameObject, 0.3f, Quaternion.identity);
        yield return new WaitForSeconds(0.3f);

        TweenRotation.Begin(gameObject, 0.15f, Quaternion.Euler(0f, 90f, 0f));
        yield return new WaitForSeconds(0.15f);
        TweenRotation.Begin(gameObject, 0.2f, Quaternion.Euler(0f, 180f, 0f));
        yield return new WaitForSeconds(0.5f);
        gachaManager.shadeCollider.enabled = true;
    }

    /// <summary>
    /// Hides the card and restores its default pose, back sprite, depth 12, zero alpha and disabled
    /// collider. A caller must reactivate the object and enable the collider before it can be
    /// clicked.
    /// </summary>
    public void ResetCard(Vector3 defPos) {
        gameObject.SetActive(false);
        transform.localPosition = defPos;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
        cardSprite.alpha = 0f;
        cardSprite.sprite2D = cardBack;
        cardSprite.depth = 12;
        cardContents.SetActive(false);
        cardCollider.enabled = false;
        isFlippedUp = false;
        isSelected = false;
    }
}
