using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the music and sound effects. It creates itself on first use and survives scene loads;
/// the on/off flags start from the saved settings.
/// </summary>
public class AudioManager : MonoBehaviour {

	const int SFX_SOURCE_COUNT = 8;

	static AudioManager _instance;
	public static AudioManager instance {
		get {
			if (_instance == null) {
				var go = new GameObject("AudioManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<AudioManager>();
			}
			return _instance;
		}
	}

	public AudioSource bgmAudioSource;
	List<AudioSource> sfxSources = new List<AudioSource>();
	int nextSfxSource = 0;

	bool isBGMOn = true;
	bool isSFXOn = true;
	float bgmVolume = 1f;
	float relativeBGMVolume = 1f;

	void Awake() {
		bgmAudioSource = gameObject.AddComponent<AudioSource>();
		bgmAudioSource.loop = true;
		for (int i = 0; i < SFX_SOURCE_COUNT; ++i) {
			sfxSources.Add(gameObject.AddComponent<AudioSource>());
		}
		var pdc = PlayerDataController.instance;
		setBGMOn(pdc.bgmState);
		setSFXOn(pdc.sfxState);
	}

	public void setBGMOn(bool isOn) {
		isBGMOn = isOn;
		bgmAudioSource.mute = !isOn;
	}

	public void setSFXOn(bool isOn) {
		isSFXOn = isOn;
		if (!isOn) {
			stop_allsfx();
		}
	}

	public void play_bgm(string path) {
		play_bgm(path, true, false);
	}

	// The same clip keeps playing unless a restart is asked for.
	public void play_bgm(string path, bool loop, bool restart) {
		StopCoroutine("FadeOutBGM");
		var clip = Resources.Load<AudioClip>(path);
		if (!restart && bgmAudioSource.clip == clip && bgmAudioSource.isPlaying) {
			return;
		}
		bgmAudioSource.clip = clip;
		bgmAudioSource.loop = loop;
		bgmAudioSource.volume = bgmVolume * relativeBGMVolume;
		bgmAudioSource.Play();
	}

	public void stop_bgm(bool fade) {
		if (fade && bgmAudioSource.isPlaying) {
			StartCoroutine("FadeOutBGM");
		} else {
			bgmAudioSource.Stop();
		}
	}

	IEnumerator FadeOutBGM() {
		while (bgmAudioSource.volume > 0f) {
			bgmAudioSource.volume -= Time.unscaledDeltaTime;
			yield return null;
		}
		bgmAudioSource.Stop();
		bgmAudioSource.volume = bgmVolume * relativeBGMVolume;
	}

	public void SetRelativeBGMVolume(float relativeVolume) {
		relativeBGMVolume = relativeVolume;
		bgmAudioSource.volume = bgmVolume * relativeBGMVolume;
	}

	public void ResetRelativeBGMVolume() {
		SetRelativeBGMVolume(1f);
	}

	public AudioSource play_sfx(string path) {
		return play_sfx(path, Vector3.zero, 1f, false, 1f, false);
	}

	public AudioSource play_sfx(string path, bool loop) {
		return play_sfx(path, Vector3.zero, 1f, false, 1f, loop);
	}

	// Returns the source playing the clip, or null while sound effects are off.
	public AudioSource play_sfx(string path, Vector3 position, float volume = 1f, bool is2D = false, float pitch = 1f, bool loop = false) {
		if (!isSFXOn) {
			return null;
		}
		// A free source is taken first; when all are busy the oldest one is reused.
		AudioSource source = sfxSources.Find(s => !s.isPlaying);
		if (source == null) {
			source = sfxSources[nextSfxSource];
			nextSfxSource = (nextSfxSource + 1) % sfxSources.Count;
		}
		source.Stop();
		source.clip = Resources.Load<AudioClip>(path);
		source.transform.position = position;
		source.volume = volume;
		source.pitch = pitch;
		source.loop = loop;
		source.spatialBlend = is2D ? 0f : 1f;
		source.Play();
		return source;
	}

	public void stop_allsfx() {
		foreach (var source in sfxSources) {
			source.Stop();
		}
	}
}
