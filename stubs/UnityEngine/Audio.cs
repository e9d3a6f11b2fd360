// Stand-in for Unity's audio and particle API (AudioSource, AudioClip, AudioListener,
// ParticleSystem, legacy ParticleEmitter), written for this build: no Unity here. Nothing is heard
// or drawn: the components keep the values set on them and their playing state, which ends at Stop
// or, when a length is known, when time runs out.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

	public sealed class AudioClip : Object {
		AudioClip() { }
		// 0 when unknown (a placeholder loaded from Resources): a source then plays it until stopped.
		public float length { get; private set; }
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
		public bool LoadAudioData() { return true; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public sealed class AudioListener : Behaviour {
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
		internal static void Reset() { volume = 1f; pause = false; }
	}

	public sealed class AudioSource : Behaviour {
		bool playing, paused;
		float elapsed, stamp;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float spread { get; set; }

		void Settle() {
			float now = Time.unscaledTime;
			if (playing && !paused) {
				elapsed += (now - stamp) * Mathf.Abs(pitch);
				if (!loop && clip != null && clip.length > 0f && elapsed >= clip.length) { playing = false; elapsed = 0f; }
				else if (loop && clip != null && clip.length > 0f) elapsed %= clip.length;
			}
			stamp = now;
		}
		public bool isPlaying { get { Settle(); return playing && !paused; } }
		public float time { get { Settle(); return elapsed; } set { Settle(); elapsed = value; } }
		public void Play() {
			Settle();
			if (clip == null) return;
			playing = true; paused = false; elapsed = 0f;
		}
		/// <summary>
		/// The delay argument is ignored and playback starts at once; in Unity playback starts
		/// after the given delay.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		/// <summary>
		/// Does nothing, and isPlaying is left as it was; in Unity the clip is heard once over
		/// whatever the source is already playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { Settle(); playing = false; paused = false; elapsed = 0f; }
		public void Pause() { Settle(); if (playing) paused = true; }
		public void UnPause() { Settle(); paused = false; }
		/// <summary>
		/// Does nothing here; Unity creates a temporary object with an AudioSource that plays the
		/// clip at the position and then removes it.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
	}


	public sealed class ParticleSystem : Component {
		bool playing, paused;
		float elapsed, stamp;
		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public float playbackSpeed { get; set; } = 1f;
		public bool playOnAwake { get; set; } = true;
		public bool enableEmission { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		public float startLifetime { get; set; } = 5f;
		public float startDelay { get; set; }
		public int maxParticles { get; set; } = 1000;
		public int particleCount { get; private set; }

		// Without particles, a system plays for its duration and one lifetime more, or on while looping.
		void Settle() {
			float now = Time.time;
			if (playing && !paused && gameObject.activeInHierarchy) {
				elapsed += (now - stamp) * playbackSpeed;
				if (!loop && elapsed >= startDelay + duration + startLifetime) { playing = false; particleCount = 0; }
			}
			stamp = now;
		}
		public bool isPlaying { get { Settle(); return playing && !paused && gameObject.activeInHierarchy; } }
		public bool isPaused { get { Settle(); return paused; } }
		public bool isStopped { get { Settle(); return !playing; } }
		public bool isEmitting { get { return isPlaying && enableEmission; } }
		public float time { get { Settle(); return loop ? elapsed % Mathf.Max(duration, 1e-6f) : Mathf.Min(elapsed, duration); } set { Settle(); elapsed = value; } }

		IEnumerable<ParticleSystem> Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
		public void Play() { Play(true); }
		public void Play(bool withChildren) {
			foreach (var p in Systems(withChildren)) { p.Settle(); if (!p.playing || p.paused) { if (!p.paused) p.elapsed = 0f; p.playing = true; p.paused = false; } }
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (var p in Systems(withChildren)) { p.Settle(); p.playing = false; p.paused = false; p.elapsed = 0f; } }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (var p in Systems(withChildren)) { p.Settle(); if (p.playing) p.paused = true; } }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { foreach (var p in Systems(withChildren)) p.particleCount = 0; }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) { return Systems(withChildren).Any(p => p.isPlaying || p.particleCount > 0); }
		/// <summary>
		/// Emitted particles never die after their lifetime as they do in Unity. The count drops to
		/// 0 only through Clear, or when a non-looping system's play time runs out in Settle, so
		/// IsAlive stays true until then.
		/// </summary>
		public void Emit(int count) { particleCount = Mathf.Min(maxParticles, particleCount + count); }
		// As in Unity, a simulated system is left paused at the simulated time.
		public void Simulate(float t, bool withChildren = true, bool restart = true) {
			foreach (var p in Systems(withChildren)) {
				p.Settle();
				p.elapsed = restart ? t : p.elapsed + t;
				p.playing = true; p.paused = true;
			}
		}
	}

	public class ParticleEmitter : Component {
		public bool enabled { get; set; } = true;
		public bool emit { get; set; } = true;
		public float minEmission { get; set; } = 50f;
		public float maxEmission { get; set; } = 50f;
		public int particleCount { get; private set; }
		public void Emit() { Emit((int)((minEmission + maxEmission) * 0.5f)); }
		public void Emit(int count) { if (enabled) particleCount += count; }
		public void ClearParticles() { particleCount = 0; }
	}
}
