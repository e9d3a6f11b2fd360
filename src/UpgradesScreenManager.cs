using System.Collections;
using UnityEngine;

// The upgrade screen's category tiles: they pop in one after another when the screen opens and
// shrink away before it closes (MainMenuManager.ShowUpgradeScreen / ShowMainMenu).
public class UpgradesScreenManager : MonoBehaviour {

	public static UpgradesScreenManager instance;

	public GameObject[] upgradeCategories;
	public float categoryDelay = 0.05f;
	public float scaleTime = 0.2f;

	void Awake () {
		if (instance == null)
			instance = this;
	}

	void OnDestroy () {
		if (instance == this)
			instance = null;
	}

	public void ShowUpgradeCategoriesCoroutine () {
		StopCoroutine("HideUpgradeCategories");
		StartCoroutine("ShowUpgradeCategories");
	}

	public void HideUpgradeCategoriesCoroutine () {
		StopCoroutine("ShowUpgradeCategories");
		StartCoroutine("HideUpgradeCategories");
	}

	IEnumerator ShowUpgradeCategories () {
		for (int i = 0; i < upgradeCategories.Length; i++) {
			iTween.Stop(upgradeCategories[i]);
			upgradeCategories[i].transform.localScale = Vector3.one;
			upgradeCategories[i].SetActive(true);
			iTween.ScaleFrom(upgradeCategories[i], Vector3.zero, scaleTime);
			yield return new WaitForSeconds(categoryDelay);
		}
	}

	// The tiles shrink in reverse order and are switched off at full scale, ready for the next show.
	IEnumerator HideUpgradeCategories () {
		for (int i = upgradeCategories.Length - 1; i >= 0; i--) {
			iTween.Stop(upgradeCategories[i]);
			iTween.ScaleTo(upgradeCategories[i], Vector3.zero, scaleTime);
			yield return new WaitForSeconds(categoryDelay);
		}
		yield return new WaitForSeconds(scaleTime);
		for (int i = 0; i < upgradeCategories.Length; i++) {
			upgradeCategories[i].SetActive(false);
			upgradeCategories[i].transform.localScale = Vector3.one;
		}
	}
}
