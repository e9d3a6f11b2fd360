/*
 * A card that grants a permanent bonus to one random stat. On click, ApplyReward picks a stat and
 * adds the reward to the player's existing gacha stat, so repeated wins accumulate. The chosen
 * stat and amount are written into both labels before the shared flip. The centring override picks
 * a sound from statReward and shows the reward details while the card spins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardRewardStat : Card {
    public float statReward;
    CharacterData.StatType randomStat;
    float reward;

    public void ApplyReward() {
        System.Array stats = System.Enum.GetValues(typeof(CharacterData.StatType));
        // Range's integer upper bound is exclusive, so every StatType value can be picked, each
        // equally likely.
        randomStat = (CharacterData.StatType)stats.GetValue(Random.Range(0, stats.Length)); // pick a random stat

        reward = statReward;

        // Separate number for health
        if (randomStat == CharacterData.StatType.Health) {
            // For example, a statReward of 5 grants +500 Health but only +5 to any other stat.
            reward = (statReward * 100);
        }

        // Set gacha stat
        playerDataController.SetGachaStat(randomStat, playerDataController.GetGachaStat(randomStat) + reward);
    }

    public override void OnClickCard() {
        if (!isFlippedUp) {
            ApplyReward();

            // The label shows the scaled amount and the enum name, for example "+500 Health".
            upperLabel.text = "+" + reward + " " + randomStat;
            lowerLabel.text = "+" + reward + " " + randomStat;

            isSelected = true;
            gachaManager.FlipAll();

            AudioManager.instance.play_sfx("Audio/SFX2.0/Card deal", Vector3.zero, 1f);
        }
    }

    protected override IEnumerator ScaleUpAndMoveCenter() {

        // The sound tier uses the unscaled statReward, so a Health reward of +500 from a
        // statReward of 5 still plays the normal sound.
        if (statReward < 10) {
            AudioManager.instance.play_sfx("Audio/SFX2.0/Stats normal", Vector3.zero, 1f);
        }
        else if (statReward >= 10) {
            AudioManager.instance.play_sfx("Audio/SFX2.0/Stats rare", Vector3.zero, 1f);
        }

        TweenPosition.Begin(gameObject, 0.3f, new Vector3(-136f, -17f, 0));
        TweenRotation.Begin(gameObject, 0.3f, Quaternion.identity);
        yield return new WaitForSeconds(0.3f);

        TweenRotation.Begin(gameObject, 0.15f, Quaternion.Euler(0f, 90f, 0f));
        yield return new WaitForSeconds(0.15f);
        TweenRotation.Begin(gameObject, 0.2f, Quaternion.Euler(0f, 180f, 0f));

        gachaManager.ShowRewardDetails("RECEIVED BONUS " + randomStat.ToString(), "you got +" + reward + " permanent bonus to " + randomStat.ToString() + "\non all your troops\nfrom gambling");

        yield return new WaitForSeconds(0.7f);
        gachaManager.shadeCollider.enabled = true;
    }
}
