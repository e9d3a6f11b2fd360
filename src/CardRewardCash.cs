/*
 * A card that pays cash. Clicking a face-down card credits cashReward at once and writes it into
 * both labels with the "C0" currency format, which depends on culture and drops decimals. It then
 * starts the shared flip. The centring override picks a sound by amount and shows the reward
 * details while the card spins.
 */
using UnityEngine;
using System.Collections;

public class CardRewardCash : Card {

    public int cashReward;

    public void ApplyReward() {
        playerDataController.cash += cashReward;
        HeaderScript.instance.UpdateCash();
    }

    public override void OnClickCard() {
        // The reward is credited at click time, before any animation runs.
        if (!isFlippedUp) {
            ApplyReward();

            lowerLabel.text = cashReward.ToString("C0");
            upperLabel.text = cashReward.ToString("C0");

            isSelected = true;
            gachaManager.FlipAll();

            AudioManager.instance.play_sfx("Audio/SFX2.0/Card deal", Vector3.zero, 1f);
        }
    }

    protected override IEnumerator ScaleUpAndMoveCenter() {

        // Tiers: below 10000 is normal, 10000 to 49999 is medium, 50000 and up is rare; for
        // example 25000 plays the medium sound.
        if (cashReward < 10000) {
            AudioManager.instance.play_sfx("Audio/SFX2.0/Cash normal", Vector3.zero, 1f);
        }
        else if (cashReward >= 10000 && cashReward < 50000) {
            AudioManager.instance.play_sfx("Audio/SFX2.0/Cash-Gold Medium", Vector3.zero, 1f);
        }
        else if (cashReward >= 50000) {
            AudioManager.instance.play_sfx("Audio/SFX2.0/Cash-Gold Rare", Vector3.zero, 1f);
        }

        TweenPosition.Begin(gameObject, 0.3f, new Vector3(-136f, -17f, 0));
        TweenRotation.Begin(gameObject, 0.3f, Quaternion.identity);
        yield return new WaitForSeconds(0.3f);

        TweenRotation.Begin(gameObject, 0.15f, Quaternion.Euler(0f, 90f, 0f));
        yield return new WaitForSeconds(0.15f);
        TweenRotation.Begin(gameObject, 0.2f, Quaternion.Euler(0f, 180f, 0f));

        gachaManager.ShowRewardDetails("RECEIVED CASH", "you got " + cashReward.ToString("C0") + " from gambling");

        // Waits 0.7 seconds, 0.2 longer than the base sequence, before enabling the shade
        // collider.
        yield return new WaitForSeconds(0.7f);
        gachaManager.shadeCollider.enabled = true;
    }
}
