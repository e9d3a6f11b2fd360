/*
 * Plays effects by setting a clip on one of five shared AudioSources, moving the source to the
 * given world position where one is passed, and calling Play. Hit, evade, knockback, block and
 * critical sounds all share hitAudioSource, so a new one cuts off the one already playing. Lists
 * pick a clip uniformly at random. instance is set in Start, so it stays null until the first
 * Start runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExerciseSoundManager : MonoBehaviour 
{
	public static ExerciseSoundManager instance;

	public List<AudioClip> faceHitSFXList = new List<AudioClip>();
	public List<AudioClip> bodyHitSFXList = new List<AudioClip>();
	public List<AudioClip> voiceSFXList = new List<AudioClip>();
	public List<AudioClip> evadeSFXList = new List<AudioClip>();
	public List<AudioClip> footstepSFXList = new List<AudioClip>();
	public AudioClip knockbackSFX;
	public AudioClip blockSFX;
	public AudioClip criticalHitSFX;

	public List<AudioClip> cashSFX = new List<AudioClip>();
	public AudioClip dropCashSFX;
	public AudioClip disabledSFX;
	public AudioClip buttonSFX;

	public AudioSource voiceAudioSource;
	public AudioSource hitAudioSource;
	public AudioSource cashAudioSource;
	public AudioSource footstepAudioSource;
	public AudioSource uiAudioSource;

	void Start()
	{
		if(ExerciseSoundManager.instance == null)
		{
			ExerciseSoundManager.instance = this;
		}
	}
	
	void Update()
	{
		
	}

	public void PlayGruntSound(Vector3 sfxPosition)
	{
		// A random grunt, played from the voice source.
		voiceAudioSource.clip = voiceSFXList[Random.Range(0, voiceSFXList.Count)];
		voiceAudioSource.transform.position = sfxPosition;
		voiceAudioSource.Play();
	}

	public void PlayHitSound(int index, Vector3 sfxPosition)
	{
		// Index 0 of the dummy's sensor list picks a face clip; any other index picks a body clip.
		if(index == 0)
		{
			hitAudioSource.clip = faceHitSFXList[Random.Range(0, faceHitSFXList.Count)];
		}
		else
		{
			hitAudioSource.clip = bodyHitSFXList[Random.Range(0, bodyHitSFXList.Count)];
		}

		hitAudioSource.transform.position = sfxPosition;
		hitAudioSource.Play();
	}

	public void PlayEvadeSound(Vector3 sfxPosition)
	{
		hitAudioSource.clip = evadeSFXList[Random.Range(0, evadeSFXList.Count)];
		hitAudioSource.transform.position = sfxPosition;
		hitAudioSource.Play();
	}

	public void PlayKnockbackSound(Vector3 sfxPosition)
	{
		hitAudioSource.clip = knockbackSFX;
		hitAudioSource.transform.position = sfxPosition;
		hitAudioSource.Play();
	}

	public void PlayBlockSound(Vector3 sfxPosition)
	{
		hitAudioSource.clip = blockSFX;
		hitAudioSource.transform.position = sfxPosition;
		hitAudioSource.Play();
	}

	public void PlayCriticalHitSound(Vector3 sfxPosition)
	{
		hitAudioSource.clip = criticalHitSFX;
		hitAudioSource.transform.position = sfxPosition;
		hitAudioSource.Play();
	}

	public void PlayWalkSound(Vector3 sfxPosition)
	{
		footstepAudioSource.clip = footstepSFXList[Random.Range(0, footstepSFXList.Count)];
		footstepAudioSource.transform.position = sfxPosition;
		footstepAudioSource.Play();
	}

	public void PlayPickUpCashSound(int amount, Vector3 sfxPosition)
	{
		// Below 100 uses the first cash clip; 100 or more uses the second, so 50 plays clip 0 and
		// 100 plays clip 1.
		if(amount < 100)
		{
			cashAudioSource.clip = cashSFX[0];
		}
		else
		{
			cashAudioSource.clip = cashSFX[1];
		}

		cashAudioSource.transform.position = sfxPosition;
		cashAudioSource.Play();
	}

	public void PlayExerciseCompleteSFX()
	{
		// The third cash clip goes through the UI source, which is not moved.
		uiAudioSource.clip = cashSFX[2];
		uiAudioSource.Play();
	}

	public void PlayDropCashSound(Vector3 sfxPosition)
	{
		cashAudioSource.clip = dropCashSFX;
		cashAudioSource.transform.position = sfxPosition;
		cashAudioSource.Play();
	}

	public void PlayDisabledSound()
	{
		uiAudioSource.clip = disabledSFX;
		uiAudioSource.Play();
	}
	
	public void PlayButtonSound()
	{
		uiAudioSource.clip = buttonSFX;
		uiAudioSource.Play();
	}
}
