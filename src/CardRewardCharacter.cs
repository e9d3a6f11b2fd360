/*
 * A card that grants a new random character. On click, ApplyReward picks a model index and a
 * random name and creates the character. It applies random base stat upgrades, saves the
 * character, adds it to the player's members and reloads the main menu models. The click handler
 * then loads a portrait for the card and writes the character's userName into both labels. The
 * centring override shows the reward details while the card spins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardRewardCharacter : Card {
    CharacterData characterAdded;

    string modelName;
    public UI2DSprite charSprite;

    public void ApplyReward() {
        // The first roll is 0 to 13. A reject (the player's gangIndex, 11 or 12) rerolls from 0 to
        // 11, so 13 can come only from the first roll. For example, a first roll of 12 rerolls,
        // and a reroll of 11 rolls again.
        int randomModelIndex = Random.Range(0, 14);

        while (randomModelIndex == playerDataController.gangIndex || randomModelIndex == 11 || randomModelIndex == 12) {
            randomModelIndex = Random.Range(0, 12);
        }
        string randomName = NameListingData.instance.GetRandomNameFromGangIndex(-1);
        characterAdded = CharacterListingData.instance.CreateCharacter(randomModelIndex, PlayerDataController.instance.GetRandomUID(), randomName);

        CharacterListingData.instance.SetCharacterRandomBaseStatUpgrade(characterAdded);
        CharacterListingData.instance.SetCharacterRandomBaseStatUpgrade(characterAdded);

        // Order matters here: the character is saved with autoSave on, then added to the player,
        // then the menu models are reloaded.
        characterAdded.autoSave = true;
        characterAdded.Save();

        PlayerDataController.instance.AddMember(characterAdded);
        MainMenuManager.instance.ReloadModels();
        modelName = CharacterListingData.instance.GetCharacterModelName(characterAdded);
    }

    public override void OnClickCard() {
        if (!isFlippedUp) {
            ApplyReward();

            // The portrait is looked up by the character's first name; if none is found an error
            // is logged and the card keeps its existing sprite.
            Sprite sprite = Resources.Load<Sprite>("Sprites/UI3.0/CharacterSelect/" + characterAdded.characterFirstName);
            if (sprite != null) {
                charSprite.sprite2D = sprite;
                // Free aspect lets MakePixelPerfect take the sprite's native size. Locking to
                // BasedOnHeight and then setting height 100 scales the width to keep that aspect
                // ratio.
                charSprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
                charSprite.MakePixelPerfect();
                charSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
                charSprite.height = 100;
            }
            else {
                Debug.LogError("Invalid File Path Sprites/UI3.0/CharacterSelect/" + characterAdded.characterFirstName);
            }

            lowerLabel.text = characterAdded.userName;
            upperLabel.text = characterAdded.userName;


            isSelected = true;
            gachaManager.FlipAll();

            AudioManager.instance.play_sfx("Audio/SFX2.0/Card deal", Vector3.zero, 1f);
        }
    }

    protected override IEnumerator ScaleUpAndMoveCenter() {
        // This is the only reward sound in the card files played at half volume.
        AudioManager.instance.play_sfx("Audio/SFX2.0/Player Unlock v2", Vector3.zero, 0.5f);

        TweenPosition.Begin(gameObject, 0.3f, new Vector3(-136f, -17f, 0));
        TweenRotation.Begin(gameObject, 0.3f, Quaternion.identity);
        yield return new WaitForSeconds(0.3f);

        TweenRotation.Begin(gameObject, 0.15f, Quaternion.Euler(0f, 90f, 0f));
        yield return new WaitForSeconds(0.15f);
        TweenRotation.Begin(gameObject, 0.2f, Quaternion.Euler(0f, 180f, 0f));

        gachaManager.ShowRewardDetails("RECEIVED NEW CHARACTER", "you got " + characterAdded.userName + " from gambling");

        yield return new WaitForSeconds(0.7f);
        gachaManager.shadeCollider.enabled = true;
    }
}
