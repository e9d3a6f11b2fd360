// Stand-in for the game's ad service wrapper (AdManager over the ad network SDKs), written for this build from its callers: no ad network here.
// No ad is ever ready: CanShowAds() is false and ShowAds() raises OnAdShowFailed. Only a test's own
// ReadyAdForTest call readies one ad, which ShowAds then plays: OnAdFinished, then OnAdClosed. A plain
// singleton, not a scene object: it and its subscribers outlive scene loads; tests call ResetForTest()
// next to Host.Reset().
using System;
using UnityEngine;

public class AdManager {

	static AdManager instance;
	public static AdManager Instance { get { return instance ?? (instance = new AdManager()); } }

	public event Action OnAdFinished;
	public event Action OnAdClosed;
	public event Action OnAdShowFailed;

	int readyAds;

	// How many ads were played to the end (for tests).
	public int adsShown { get; private set; }

	public bool CanShowAds() {
		return readyAds > 0;
	}

	public void ShowAds() {
		if (readyAds <= 0) {
			Debug.Log("AdManager: no ad ready");
			if (OnAdShowFailed != null) OnAdShowFailed();
			return;
		}
		readyAds--;
		adsShown++;
		Debug.Log("AdManager: ad shown");
		if (OnAdFinished != null) OnAdFinished();
		if (OnAdClosed != null) OnAdClosed();
	}

	// Test-only: readies one ad, used up by the next ShowAds.
	public void ReadyAdForTest() {
		readyAds++;
	}

	// Test-only: a fresh ad service with no subscribers and no ad ready.
	public static void ResetForTest() {
		instance = null;
	}
}
