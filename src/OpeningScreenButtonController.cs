using UnityEngine;

public class OpeningScreenButtonController : MonoBehaviour {

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Only objects whose name contains "Skip" start the game.
	/// </summary>
	void OnClick() {
        if (this.gameObject.name.Contains("Skip")) {
            OpeningScreenController.instance.StartGame();
        }
    }
}
