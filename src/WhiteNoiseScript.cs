using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The static burst over the end screen when a fight restarts (prefab Prefabs/UI/WhiteNoiseImages):
// the noise images flash on one after another with the noise sound, then go off together.
public class WhiteNoiseScript : MonoBehaviour {

	public List<GameObject> whiteNoiseImages = new List<GameObject>();
	public float imageTime = 0.05f;

	public void PlayCoroutine () {
		StopCoroutine("NoiseCoroutine");
		StartCoroutine("NoiseCoroutine");
	}

	IEnumerator NoiseCoroutine () {
		AudioManager.instance.play_sfx("Audio/SFX/Noise");
		// Real time, so the burst also plays while the game is paused.
		for (int i = 0; i < whiteNoiseImages.Count; ++i) {
			whiteNoiseImages[i].SetActive(true);
			yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(imageTime));
		}
		for (int i = 0; i < whiteNoiseImages.Count; ++i) {
			whiteNoiseImages[i].SetActive(false);
		}
	}
}
