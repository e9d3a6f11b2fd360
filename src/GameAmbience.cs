using UnityEngine;

/// <summary>
/// The background sound of a fight: the ambience of the stage's scene type, the sound of its place
/// and, where the stage has one, the crowd, each looping on its own source. Dialogs and end screens
/// lower it through relativeVolume. It stays silent while sound effects are off.
/// </summary>
public class GameAmbience : MonoBehaviour {

	public enum SceneType { RoomDay, RoomNight, StreetDay, StreetNight }
	public enum PlaceType { Underground, Street, Bar, Warehouse, Docks, Rooftop }

	const string SCENE_PATH = "Audio/Ambience/Scene_";
	const string PLACE_PATH = "Audio/Ambience/Place_";
	const string CROWD_PATH = "Audio/Ambience/Crowd";

	const float SCENE_VOLUME = 0.5f;
	const float PLACE_VOLUME = 0.7f;
	const float CROWD_VOLUME = 0.6f;

	AudioSource sceneSource;
	AudioSource placeSource;
	AudioSource crowdSource;

	float _relativeVolume = 1f;
	public float relativeVolume {
		get { return _relativeVolume; }
		set {
			_relativeVolume = value;
			UpdateVolumes();
		}
	}

	void Awake () {
		sceneSource = CreateSource();
		placeSource = CreateSource();
		crowdSource = CreateSource();
	}

	AudioSource CreateSource () {
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.loop = true;
		source.spatialBlend = 0f;
		return source;
	}

	// Replaces whatever was playing with the given stage's sounds.
	public void Play (Stage stage) {
		Stop();
		if (!PlayerDataController.instance.sfxState) return;

		PlayLoop(sceneSource, SCENE_PATH + stage.sceneType);
		PlayLoop(placeSource, PLACE_PATH + stage.placeType);
		if (stage.hasCrowd) {
			PlayLoop(crowdSource, CROWD_PATH);
		}
		UpdateVolumes();
	}

	public void Stop () {
		sceneSource.Stop();
		placeSource.Stop();
		crowdSource.Stop();
	}

	void PlayLoop (AudioSource source, string path) {
		source.clip = Resources.Load<AudioClip>(path);
		source.Play();
	}

	void UpdateVolumes () {
		sceneSource.volume = SCENE_VOLUME * _relativeVolume;
		placeSource.volume = PLACE_VOLUME * _relativeVolume;
		crowdSource.volume = CROWD_VOLUME * _relativeVolume;
	}
}
