using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays a fighter's attack sounds from its own audio source; each sound is named after the attack
/// clip it goes with.
/// </summary>
public class SoundController : MonoBehaviour {

	public AudioSource audioSource;
	public List<AudioClip> attackSounds = new List<AudioClip>();

	/// <summary>
	/// Plays the sound named like the attack clip; a new sound cuts off the one before.
	/// </summary>
	public void PlayAttackSound(string attackName) {
		audioSource.clip = attackSounds.Find(sound => sound.name == attackName);
		audioSource.Play();
	}
}
