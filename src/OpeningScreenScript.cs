/*
 * Plays an opening sequence, then sends a tap to character selection or the main menu. Start
 * applies the inspector flags (deleting save data, skipping the tutorial, GDAP mode), shows one
 * random scene image and starts OpeningSequence. That coroutine flickers the white-noise images,
 * switches music, fades in the tap label and enables taps, then cycles the scene images forever
 * through ChangeSceneCoroutine. A tap calls StartGame, which stops every coroutine before the
 * scene change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OpeningScreenScript : MonoBehaviour {
    public UI2DSprite tapLabel;
    public List<GameObject> whiteNoiseImages = new List<GameObject>();
    public List<GameObject> sceneImages = new List<GameObject>();

    int sceneIndex = 0;

    bool enableTap = false;

    public bool willDeleteAllData = false;

    public bool isGDAPMode;

    public bool willSkipTutorial = true;

    public int targetFrameRateIOS = 60;
    public int vSyncCountIOS = 0;

    private PlayerDataController _pdataController;
    protected PlayerDataController pdataController {
        get {
            return _pdataController ?? (_pdataController = PlayerDataController.instance);
        }
    }

    void Awake() {
        Application.targetFrameRate = 60;
    }

    void Start() {
        if(willDeleteAllData) {
            SaveData.instance.DeleteAll();
        }

        if(willSkipTutorial) {
            pdataController.isTutorial = false;
        }

        var charListing = CharacterListingData.instance;
        var pdc = PlayerDataController.instance;

        pdc.isGDAPMode = isGDAPMode;

        // Random.Range with int bounds excludes the upper bound, giving 0, 1 or 2, so sceneImages
        // needs at least three entries.
        sceneIndex = Random.Range(0, 3);
        sceneImages[sceneIndex].SetActive(true);

        StartCoroutine(OpeningSequence());   
    }

    void Update() {
        if (Input.GetMouseButtonDown(0) && enableTap) {
            StartGame();
        }
    }

    IEnumerator OpeningSequence() {
        whiteNoiseImages[0].SetActive(true);
        AudioManager.instance.play_sfx("Audio/SFX/NoiseLoop", Vector3.zero, 0.45f, true, 1.0f, true);

        const int kWCount = 4;
        for (int j = 0; j < kWCount; ++j) {
            for (int i = 0; i < whiteNoiseImages.Count; ++i) {
                // Even passes show the noise images and odd passes hide them, so after four passes
                // they end hidden; each image change holds for at least 0.07 seconds.
                whiteNoiseImages[i].SetActive(j % 2 == 0);

                float elapsed = 0f;
                float maxTime = 0.07f;
                while ((elapsed += Time.deltaTime) <= maxTime) {
                    yield return new WaitForEndOfFrame();
                }
            }
        }
        AudioManager.instance.stop_allsfx();
        AudioManager.instance.play_bgm("Audio/BGM/Choose Team");
        yield return new WaitForSeconds(2f);
        StartCoroutine(MakeOpaqueCoroutine(tapLabel));
        // Taps are accepted from this point on, while the label is still fading in.
        enableTap = true;
        yield return new WaitForSeconds(0.5f);
        tapLabel.GetComponentInChildren<BlinkLabel>().enabled = true;
        yield return StartCoroutine(ChangeSceneCoroutine());
    }

    IEnumerator MakeOpaqueCoroutine(UI2DSprite sprite) {
        while(sprite.alpha < 0.9f) {
            // Alpha rises by 2 per second and snaps to 1 once it reaches 0.9.
            sprite.alpha += Time.deltaTime * 2f;
            yield return new WaitForEndOfFrame();
        } 

        if (sprite.alpha >= 0.9f) { sprite.alpha = 1f; }
    }

    IEnumerator ChangeSceneCoroutine() {
        while (true) {
            // The comparison uses the old index: if it was the last, the index wraps to 0,
            // otherwise it moves up by one. With three images, 2 becomes 0 and 1 becomes 2.
            if ((sceneIndex++) >= sceneImages.Count - 1) {
                sceneIndex = 0;
            }
            for (int i = 0; i < sceneImages.Count; ++i ) {
                sceneImages[i].SetActive(i == sceneIndex);
            }
            AudioManager.instance.play_sfx("Audio/SFX/Noise");
            const int kWCount = 2;
            for (int j = 0; j < kWCount; ++j) {
                for (int i = 0; i < whiteNoiseImages.Count; ++i) {
                    bool isEven = j % 2 == 0;
                    // On the first pass each noise image appears one frame apart; the second pass
                    // hides them all without waiting.
                    whiteNoiseImages[i].SetActive(isEven);
                    if (isEven) {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
            float elapsed = 0f;
            float maxTime = 5f;
            while ((elapsed += Time.deltaTime) < maxTime) {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    void StartGame() {
        StopAllCoroutines();
        enableTap = false;
        AudioManager.instance.play_sfx("Audio/SFX/Beep");

        // Either a negative gangIndex or an empty team counts as a first boot.
        bool isFirstBoot = pdataController.gangIndex < 0
            || pdataController.kTeamMembers.Count == 0;
        TransitionManager.instance.TransitionTo( 
            (isFirstBoot) ? "characterselect" : "mainmenu" );
    }
}
