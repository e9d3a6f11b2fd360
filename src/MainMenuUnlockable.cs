using UnityEngine;

// A buyable prop of the main menu scene (the jukebox...). Locked, it shows its locked look and
// its unlocked look is hidden; its animations can be paused while the menu fades in.
public class MainMenuUnlockable : MonoBehaviour {

	public GameObject lockedObject;
	public GameObject unlockedObject;

	bool _isUnlocked = false;
	bool _isAnimEnabled = true;

	public bool isUnlocked {
		get { return _isUnlocked; }
		set {
			_isUnlocked = value;
			StaticUtilities.SetGameObjectActive(lockedObject, !value);
			StaticUtilities.SetGameObjectActive(unlockedObject, value);
		}
	}

	public bool isAnimEnabled {
		get { return _isAnimEnabled; }
		set {
			_isAnimEnabled = value;
			foreach (Animation anim in GetComponentsInChildren<Animation>(true)) anim.enabled = value;
			foreach (Animator animator in GetComponentsInChildren<Animator>(true)) animator.enabled = value;
		}
	}
}
