// Stand-in for Unity's animation API (Animator, legacy Animation, AnimationClip, AnimationCurve),
// written for this build: no Unity here. There is no clip data: Animator parameters are kept and
// readable, Play/CrossFade set the current state, and state time advances with Time.time at the
// set speed (one second a loop unless the clip's length is known). Nothing poses the bones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
	public enum HumanBodyBones {
		Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
		LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
		LeftToes, RightToes, LeftEye, RightEye, Jaw,
		LeftThumbProximal, LeftThumbIntermediate, LeftThumbDistal, LeftIndexProximal, LeftIndexIntermediate, LeftIndexDistal,
		LeftMiddleProximal, LeftMiddleIntermediate, LeftMiddleDistal, LeftRingProximal, LeftRingIntermediate, LeftRingDistal,
		LeftLittleProximal, LeftLittleIntermediate, LeftLittleDistal,
		RightThumbProximal, RightThumbIntermediate, RightThumbDistal, RightIndexProximal, RightIndexIntermediate, RightIndexDistal,
		RightMiddleProximal, RightMiddleIntermediate, RightMiddleDistal, RightRingProximal, RightRingIntermediate, RightRingDistal,
		RightLittleProximal, RightLittleIntermediate, RightLittleDistal, UpperChest, LastBone
	}

	public class AnimationClip : Object {
		public AnimationClip() { }
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; }
		public bool isLooping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }
		public Bounds localBounds { get; set; }
	}

	public class RuntimeAnimatorController : Object {
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public class Avatar : Object {
		public bool isHuman { get; set; } = true;
		/// <summary>
		/// This stub always reports a valid avatar, unlike Unity, where an avatar that is not set
		/// up correctly reports false.
		/// </summary>
		public bool isValid { get { return true; } }
	}

	public struct AnimatorStateInfo {
		internal int full, shortHash;
		internal float time, len, spd;
		internal bool looping;
		public int nameHash { get { return full; } }
		public int fullPathHash { get { return full; } }
		public int shortNameHash { get { return shortHash; } }
		public float normalizedTime { get { return len > 0f ? time / len : 0f; } }
		public float length { get { return len; } }
		public float speed { get { return spd; } }
		/// <summary>
		/// This stub fixes speedMultiplier at 1, tagHash at 0 and IsTag at false, so no state ever
		/// matches a tag, unlike Unity, where these come from the state's multiplier parameter and
		/// tag.
		/// </summary>
		public float speedMultiplier { get { return 1f; } }
		public int tagHash { get { return 0; } }
		public bool loop { get { return looping; } }
		public bool IsName(string name) { int h = Animator.StringToHash(name); return h == full || h == shortHash; }
		public bool IsTag(string tag) { return false; }
	}

	public sealed class Animator : Behaviour, ITimed {
		sealed class State { public int full, shortHash; public string shortName; public float time; public float weight; }
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();
		Dictionary<int, object> parameters = new Dictionary<int, object>();
		Dictionary<int, State> layers = new Dictionary<int, State>();
		Dictionary<string, object> ik = new Dictionary<string, object>();
		float stamp, _speed = 1f;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public Avatar avatar { get; set; }
		public bool applyRootMotion { get; set; }
		public bool isHuman { get { return avatar == null || avatar.isHuman; } }
		public bool hasRootMotion { get { return applyRootMotion; } }
		/// <summary>
		/// This stub is always initialized, unlike Unity, which reports false until the controller
		/// has been bound.
		/// </summary>
		public bool isInitialized { get { return true; } }
		/// <summary>
		/// This stub counts layers from the highest layer index touched so far, unlike Unity, which
		/// counts the controller's layers; after calls on layers 0 and 3, it reports 4.
		/// </summary>
		public int layerCount { get { return Math.Max(1, layers.Keys.DefaultIfEmpty(0).Max() + 1); } }
		public float speed { get { return _speed; } set { Settle(); _speed = value; } }

		internal override void ResetEngineState() {
			parameters = new Dictionary<int, object>(parameters);
			layers = layers.ToDictionary(kv => kv.Key, kv => new State { full = kv.Value.full, shortHash = kv.Value.shortHash, shortName = kv.Value.shortName, time = kv.Value.time, weight = kv.Value.weight });
			ik = new Dictionary<string, object>(ik);
		}

		// Unity uses CRC32 of the name; any stable hash does here. The names are kept so a hash can be played.
		public static int StringToHash(string name) {
			uint crc = 0xFFFFFFFFu;
			foreach (var ch in System.Text.Encoding.UTF8.GetBytes(name ?? "")) {
				crc ^= ch;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			int h = (int)~crc;
			lock (names) names[h] = name;
			return h;
		}

		void Settle() {
			float now = Time.time;
			if (isActiveAndEnabled) foreach (var s in layers.Values) s.time += (now - stamp) * _speed;
			stamp = now;
		}
		void ITimed.Step(float dt) { Settle(); }
		public void Update(float deltaTime) { Settle(); foreach (var s in layers.Values) s.time += deltaTime * _speed; }
		public void Rebind() { layers.Clear(); }

		State Layer(int layer) {
			Settle();
			if (!layers.TryGetValue(layer, out var s)) layers[layer] = s = new State { weight = layer == 0 ? 1f : 0f };
			return s;
		}
		static string LayerName(int layer) { return layer == 0 ? "Base Layer" : "Layer " + layer; }

		AnimationClip Clip(State s) { return runtimeAnimatorController?.animationClips?.FirstOrDefault(c => c != null && c.name == s.shortName); }
		float Length(State s) { var clip = Clip(s); return clip != null && clip.length > 0f ? clip.length : 1f; }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) {
			var s = Layer(Math.Max(0, layer));
			int dot = stateName.LastIndexOf('.');
			s.shortName = dot >= 0 ? stateName.Substring(dot + 1) : stateName;
			s.full = StringToHash(dot >= 0 ? stateName : LayerName(Math.Max(0, layer)) + "." + stateName);
			s.shortHash = StringToHash(s.shortName);
			s.time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * Length(s);
		}
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) {
			string name;
			lock (names) names.TryGetValue(stateNameHash, out name);
			if (name != null) { Play(name, layer, normalizedTime); return; }
			var s = Layer(Math.Max(0, layer));
			s.full = s.shortHash = stateNameHash; s.shortName = null;
			s.time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * Length(s);
		}
		/// <summary>
		/// This stub ignores transitionDuration and switches at once, unlike Unity, which blends
		/// into the new state over that time.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateName, layer, normalizedTime); }
		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateNameHash, layer, normalizedTime); }
		public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer = -1, float fixedTime = 0f) {
			Play(stateName, layer); var s = Layer(Math.Max(0, layer)); s.time = fixedTime;
		}
		public void CrossFadeInFixedTime(int stateNameHash, float transitionDuration, int layer = -1, float fixedTime = 0f) {
			Play(stateNameHash, layer); var s = Layer(Math.Max(0, layer)); s.time = fixedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
			var s = Layer(layerIndex);
			return new AnimatorStateInfo { full = s.full, shortHash = s.shortHash, time = s.time, len = Length(s), spd = _speed, looping = Clip(s)?.isLooping ?? false };
		}
		/// <summary>
		/// Because this stub has no transitions, the next state is always the default struct and
		/// IsInTransition is always false, unlike Unity during a transition.
		/// </summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return default(AnimatorStateInfo); }
		public bool IsInTransition(int layerIndex) { return false; }
		public string GetLayerName(int layerIndex) { return LayerName(layerIndex); }
		public float GetLayerWeight(int layerIndex) { return Layer(layerIndex).weight; }
		public void SetLayerWeight(int layerIndex, float weight) { Layer(layerIndex).weight = weight; }

		T Get<T>(int id) { return parameters.TryGetValue(id, out var v) && v is T t ? t : default(T); }
		public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { parameters[id] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value, dampTime, deltaTime); }
		public void SetFloat(int id, float value, float dampTime, float deltaTime) {
			float cur = Get<float>(id);
			parameters[id] = dampTime <= 0f ? value : cur + (value - cur) * Mathf.Clamp01(deltaTime / dampTime);
		}
		public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
		public float GetFloat(int id) { return Get<float>(id); }
		public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { parameters[id] = value; }
		public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
		public int GetInteger(int id) { return Get<int>(id); }
		public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { parameters[id] = value; }
		public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
		public bool GetBool(int id) { return Get<bool>(id); }
		// No transitions consume a trigger here: it stays set until ResetTrigger.
		public void SetTrigger(string name) { parameters[StringToHash(name)] = true; }
		public void SetTrigger(int id) { parameters[id] = true; }
		public void ResetTrigger(string name) { parameters[StringToHash(name)] = false; }
		public void ResetTrigger(int id) { parameters[id] = false; }

		public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f) {
			ik["lookAtWeight"] = new[] { weight, bodyWeight, headWeight, eyesWeight, clampWeight };
		}
		public void SetLookAtPosition(Vector3 lookAtPosition) { ik["lookAtPosition"] = lookAtPosition; }
		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { ik["pos" + goal] = goalPosition; }
		public Vector3 GetIKPosition(AvatarIKGoal goal) { return ik.TryGetValue("pos" + goal, out var v) ? (Vector3)v : transform.position; }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { ik["rot" + goal] = goalRotation; }
		public Quaternion GetIKRotation(AvatarIKGoal goal) { return ik.TryGetValue("rot" + goal, out var v) ? (Quaternion)v : transform.rotation; }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { ik["pw" + goal] = value; }
		public float GetIKPositionWeight(AvatarIKGoal goal) { return ik.TryGetValue("pw" + goal, out var v) ? (float)v : 0f; }
		public void SetIKRotationWeight(AvatarIKGoal goal, float value) { ik["rw" + goal] = value; }
		public float GetIKRotationWeight(AvatarIKGoal goal) { return ik.TryGetValue("rw" + goal, out var v) ? (float)v : 0f; }

		// A humanoid bone is the first child transform named after it ("Hips", "mixamorig:Hips", "Bip01 Hips").
		public Transform GetBoneTransform(HumanBodyBones humanBoneId) {
			string bone = humanBoneId.ToString();
			foreach (var t in transform.GetComponentsInChildren<Transform>(true)) {
				string n = t.gameObject.name;
				if (n == bone || n.EndsWith(":" + bone) || n.EndsWith(" " + bone)) return t;
			}
			return null;
		}
	}

	public sealed class AnimationState {
		internal Animation owner;
		float _time, stamp, _speed = 1f;
		bool _enabled;
		internal AnimationState(Animation owner, AnimationClip clip, string name) { this.owner = owner; this.clip = clip; this.name = name; }
		internal AnimationState CopyFor(Animation o) { var s = (AnimationState)MemberwiseClone(); s.owner = o; return s; }

		public string name { get; set; }
		public AnimationClip clip { get; private set; }
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null && clip.length > 0f ? clip.length : 1f; } }
		public float speed { get { return _speed; } set { Settle(); _speed = value; } }
		public float normalizedSpeed { get { return speed / length; } set { speed = value * length; } }
		public bool enabled { get { Settle(); return _enabled; } set { Settle(); _enabled = value; } }
		public float time { get { Settle(); return _time; } set { Settle(); _time = value; } }
		public float normalizedTime { get { return time / length; } set { time = value * length; } }

		WrapMode Wrap {
			get {
				if (wrapMode != WrapMode.Default) return wrapMode;
				if (owner != null && owner.wrapMode != WrapMode.Default) return owner.wrapMode;
				return clip != null ? clip.wrapMode : WrapMode.Default;
			}
		}
		// A Once clip stops at its end and rewinds, as in Unity; ClampForever holds the end; Loop runs on.
		internal void Settle() {
			float now = Time.time;
			if (_enabled && owner != null && owner.isActiveAndEnabled) {
				_time += (now - stamp) * _speed;
				var w = Wrap;
				if ((w == WrapMode.Default || w == WrapMode.Once) && (_speed >= 0f ? _time >= length : _time <= 0f)) { _enabled = false; _time = 0f; }
				else if (w == WrapMode.ClampForever) _time = Mathf.Clamp(_time, 0f, length);
			}
			stamp = now;
		}
		internal void Start() { Settle(); _enabled = true; _time = _speed < 0f ? length : 0f; weight = 1f; }
	}

	public sealed class Animation : Behaviour, IEnumerable, ITimed {
		List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }
		public Bounds localBounds { get; set; }

		internal override void ResetEngineState() { states = states.Select(s => s.CopyFor(this)).ToList(); }
		void ITimed.Step(float dt) { foreach (var s in states) s.Settle(); }

		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
		public bool isPlaying { get { return states.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled; }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
		public int GetClipCount() { return states.Count; }
		public AnimationClip GetClip(string name) { return this[name]?.clip; }

		public void AddClip(AnimationClip clip, string newName) {
			if (clip == null) return;
			RemoveClip(newName);
			states.Add(new AnimationState(this, clip, newName));
		}
		/// <summary>
		/// This stub ignores firstFrame, lastFrame and addLoopFrame and adds the whole clip, unlike
		/// Unity, which makes a clip from that frame range.
		/// </summary>
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame = false) { AddClip(clip, newName); }
		public void RemoveClip(string clipName) { states.RemoveAll(s => s.name == clipName); }
		public void RemoveClip(AnimationClip clip) { states.RemoveAll(s => s.clip == clip); }

		AnimationState Find(string name) {
			var s = this[name];
			if (s == null && clip != null && name == clip.name) { AddClip(clip, name); s = this[name]; }
			if (s == null) Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
			return s;
		}
		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return clip != null && Play(clip.name, mode); }
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer) {
			var s = Find(animation);
			if (s == null) return false;
			foreach (var o in states) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) o.enabled = false;
			s.Start();
			return true;
		}
		// Fades are not modelled: the others stop at once.
		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(animation, mode); }
		/// <summary>
		/// This stub sets targetWeight at once and ignores fadeLength, unlike Unity, which fades
		/// the weight in over that time.
		/// </summary>
		public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f) {
			var s = Find(animation);
			if (s == null) return;
			if (!s.enabled) s.Start();
			s.weight = targetWeight;
		}
		/// <summary>
		/// This stub queues nothing: with CompleteOthers while anything plays, the call does
		/// nothing and returns the existing state. Unity instead plays a copy of the state once the
		/// others end.
		/// </summary>
		public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer) {
			if (queue == QueueMode.PlayNow || !isPlaying) Play(animation, mode);
			return this[animation];
		}
		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer) {
			return PlayQueued(animation, queue, mode);
		}
		public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0f; } }
		public void Stop(string name) { var s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
		public void Rewind() { foreach (var s in states) s.time = 0f; }
		public void Rewind(string name) { var s = this[name]; if (s != null) s.time = 0f; }
		/// <summary>
		/// In this stub Sample poses nothing, unlike Unity, which applies the current animation
		/// state to the object.
		/// </summary>
		public void Sample() { }
	}

	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public struct Keyframe {
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	public class AnimationCurve {
		List<Keyframe> list = new List<Keyframe>();
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys { get { return list.ToArray(); } set { list = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList(); } }
		public Keyframe this[int index] { get { return list[index]; } }
		public int length { get { return list.Count; } }
		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
		/// <summary>
		/// In this stub a key at a time that is already used is added alongside the old one, unlike
		/// Unity, which adds nothing and returns -1.
		/// </summary>
		public int AddKey(Keyframe key) { list.Add(key); list = list.OrderBy(k => k.time).ToList(); return list.IndexOf(key); }
		public static AnimationCurve Linear(float t0, float v0, float t1, float v1) {
			float s = t1 == t0 ? 0f : (v1 - v0) / (t1 - t0);
			return new AnimationCurve(new Keyframe(t0, v0, 0f, s), new Keyframe(t1, v1, s, 0f));
		}
		public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) { return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1)); }
		// Cubic Hermite between the keys, clamped outside them.
		public float Evaluate(float t) {
			var keys = list;
			if (keys.Count == 0) return 0f;
			if (t <= keys[0].time) return keys[0].value;
			if (t >= keys[keys.Count - 1].time) return keys[keys.Count - 1].value;
			int i = 0;
			while (keys[i + 1].time < t) i++;
			Keyframe a = keys[i], b = keys[i + 1];
			float dt = b.time - a.time, u = (t - a.time) / dt, u2 = u * u, u3 = u2 * u;
			return (2f * u3 - 3f * u2 + 1f) * a.value + (u3 - 2f * u2 + u) * dt * a.outTangent + (-2f * u3 + 3f * u2) * b.value + (u3 - u2) * dt * b.inTangent;
		}
	}
}
