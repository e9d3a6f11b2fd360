/*
 * Runs the title screen: after a short loading delay it fades out a shade, then waits for a tap or
 * Skip to play the title animation and change scene. Start registers the first instance as the
 * singleton, starts StartLoading, shows one random background and plays music. StartLoading waits
 * about 1.5 seconds before FadeShadeCoroutine lowers the shade, indicator and percentage alpha by
 * the frame time each frame, clearing tapped once the shade reaches 0. StartGame then runs
 * StartGameCoroutine once, which shakes the camera, punches and drops the title, and switches
 * scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OpeningScreenController : MonoBehaviour {
	public static OpeningScreenController instance;

    public List<GameObject> backgroundList = new List<GameObject>();
    public GameObject renbeTecs;
    public GameObject loadingScreen;

    public GameObject title;
    public UI2DSprite shade;
    public UI2DSprite indicator;
	public UI2DSprite loadPercent;

    /// <summary>
    /// True while loading; cleared when the shade has faded. StartGame runs only while this is false
    /// and then sets it to true, so the start sequence runs at most once.
    /// </summary>
    bool tapped = true;

	private PlayerDataController _pdataController;
	protected PlayerDataController pdataController {
		get { return _pdataController ?? (_pdataController = PlayerDataController.instance); }
	}

	// Use this for initialization
	void Start () {
        var transitionManager = TransitionManager.instance;

        if (instance == null) {
        	instance = this;
        }

        StartCoroutine(StartLoading());

        backgroundList[Random.Range(0, backgroundList.Count)].SetActive(true);

        AudioManager.instance.play_bgm("Audio/BGM/Gangster 3");
    }

    void Update() {
        if (Input.GetMouseButtonDown(0) && !tapped) {
            StartGame();
            AudioManager.instance.play_sfx("Audio/SFX/Face hit 8", Vector3.zero, 1f, true);
        }
    }

    IEnumerator StartLoading() {
    	float elapsed = 0f;
		float maxTime = 1.5f;
    	// Accumulates frame time until more than 1.5 seconds have passed.
    	while ((elapsed += Time.deltaTime) <= maxTime) {
    		yield return new WaitForEndOfFrame();
    	}
		StartCoroutine(FadeShadeCoroutine());
    }

    public void StartGame() {
        if (!tapped) {
            StartCoroutine(StartGameCoroutine());
            tapped = true;
        }
    }

    IEnumerator StartGameCoroutine() {
        tapped = true;
        iTween.ShakePosition(GetComponentInChildren<Camera>().gameObject, iTween.Hash("amount", Vector3.up * .05f, "time", 0.7f));
        iTween.PunchScale(title, Vector3.one, 0.5f);

        yield return new WaitForSeconds(0.1f);

        // The title falls under a downward impulse for 0.1 seconds and is then frozen again by
        // making it kinematic.
        title.GetComponent<Rigidbody>().isKinematic = false;
        title.GetComponent<Rigidbody>().AddForce(Vector3.down * 5, ForceMode.Impulse);

        yield return new WaitForSeconds(0.1f);

        title.GetComponent<Rigidbody>().isKinematic = true;

        yield return new WaitForSeconds(0.75f);

        // A gangIndex of -1 sends the player to character selection; any other value goes to the
        // main menu.
        bool isFirstBoot = pdataController.gangIndex == -1;
        TransitionManager.instance.TransitionTo(
            (isFirstBoot) ? "characterselect" : "mainmenu" );
    }

    IEnumerator FadeShadeCoroutine() {
        while(shade.alpha > 0.0f) {
            var deltaTime = Time.deltaTime;
            shade.alpha -= deltaTime;
            indicator.alpha -= deltaTime;
			loadPercent.alpha -= deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // Taps and Skip start the game once the loading shade has faded.
        tapped = false;
    }
}
