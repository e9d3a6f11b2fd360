/*
 * A card that pays gold. Clicking a face-down card adds goldReward to the player's gold and
 * refreshes the header through UpdateCash. It writes "N GOLD" into both labels and starts the
 * shared flip. The centring override picks a sound by amount and shows the reward details while
 * the card spins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardRewardGold : Card {

    public int goldReward;

	public void ApplyReward() {
		playerDataController.gold += goldReward;
		HeaderScript.instance.UpdateCash();
	}

    public override void OnClickCard() {
		if (!isFlippedUp) {
			ApplyReward();

			// The integer is joined directly into the text; for example 25 becomes "25 GOLD".
			lowerLabel.text = goldReward + " GOLD";
            upperLabel.text = goldReward + " GOLD";

			isSelected = true;
			gachaManager.FlipAll();
            AudioManager.instance.play_sfx("Audio/SFX2.0/Card deal", Vector3.zero, 1f);
		}
    }

    protected override IEnumerator ScaleUpAndMoveCenter() {

        // Amounts below 10 play the medium sound and 10 or more play the rare one; for example 5
        // plays medium.
        if (goldReward < 10) {
            AudioManager.instance.play_sfx("Audio/SFX2.0/Cash-Gold Medium", Vector3.zero, 1f);
        }
        else if (goldReward >= 10) {
            AudioManager.instance.play_sfx("Audio/SFX2.0/Cash-Gold Rare", Vector3.zero, 1f);
        }

        TweenPosition.Begin(gameObject, 0.3f, new Vector3(-136f, -17f, 0));
        TweenRotation.Begin(gameObject, 0.3f, Quaternion.identity);
        yield return new WaitForSeconds(0.3f);

        TweenRotation.Begin(gameObject, 0.15f, Quaternion.Euler(0f, 90f, 0f));
        yield return new WaitForSeconds(0.15f);
        TweenRotation.Begin(gameObject, 0.2f, Quaternion.Euler(0f, 180f, 0f));

        gachaManager.ShowRewardDetails("RECEIVED GOLD", "you got " + goldReward + " gold from gambling");

        // Waits 0.7 seconds before enabling the shade collider, 0.2 longer than the base sequence.
        yield return new WaitForSeconds(0.7f);
        gachaManager.shadeCollider.enabled = true;
    }
}
