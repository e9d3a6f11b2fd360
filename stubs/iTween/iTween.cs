// Stand-in for iTween's tween engine (the iTween component and its static calls), written for this build from its callers: no iTween here.
// Each call adds an iTween component to the target that tweens in its Update, frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class iTween : MonoBehaviour {

	public enum EaseType {
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	// What a tween drives. Two running tweens on one object that drive the same thing conflict:
	// the newer one stops the older (no oncomplete).
	enum Kind { Move, Scale, Punch, Shake, Value, Fade }

	public string type;
	public string method;
	public float time = 1f;
	public float delay;
	public EaseType easeType = EaseType.easeOutExpo;
	public bool isRunning;

	static readonly List<iTween> tweens = new List<iTween>();
	static GameObject fadeObject;
	static float fadeValue;

	Kind kind;
	Hashtable args;
	bool local, ignoreTimeScale, started, stopped;
	bool[] axes = { true, true, true };
	float elapsed, delayLeft;
	// Move/Scale: start and end. Punch/Shake: the rest value and the amount. Fade: start and end in x.
	Vector3 from, to;
	object valueFrom, valueTo;

	// The camera fade amount CameraFadeTo tweens (0 clear, 1 black). Nothing is drawn; the fade lives
	// on a scene object, so a scene load or Host.Reset clears it.
	public static float cameraFadeAmount { get { return fadeObject != null ? fadeValue : 0f; } }

	public static Hashtable Hash(params object[] args) {
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0) {
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, "to"); }
	public static void MoveFrom(GameObject target, Vector3 position, float time) { MoveFrom(target, Hash("position", position, "time", time)); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, "from"); }
	public static void MoveBy(GameObject target, Vector3 amount, float time) { MoveBy(target, Hash("amount", amount, "time", time)); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, "by"); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, "to"); }
	public static void ScaleFrom(GameObject target, Vector3 scale, float time) { ScaleFrom(target, Hash("scale", scale, "time", time)); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, "from"); }
	public static void PunchScale(GameObject target, Vector3 amount, float time) { Launch(target, Hash("amount", amount, "time", time), Kind.Punch, "scale"); }
	public static void ShakePosition(GameObject target, Vector3 amount, float time) { ShakePosition(target, Hash("amount", amount, "time", time)); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.Shake, "position"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value, "to"); }
	public static void CameraFadeTo(float amount, float time) { CameraFadeTo(Hash("amount", amount, "time", time)); }
	public static void CameraFadeTo(Hashtable args) {
		// With no fade object yet, this stub makes one and fades it. Real iTween needs
		// CameraFadeAdd to have made one first; otherwise it logs an error and fades nothing.
		if (fadeObject == null) {
			fadeObject = new GameObject("iTween Camera Fade");
			fadeValue = 0f;
		}
		Launch(fadeObject, args, Kind.Fade, "to");
	}

	// Stops every tween on the target (not its children), without oncomplete.
	public static void Stop(GameObject target) {
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) if (!t.stopped) t.TweenHalt();
	}

	public static void Stop() {
		foreach (iTween t in tweens.ToArray()) if (t != null && !t.stopped) t.TweenHalt();
		tweens.Clear();
	}

	static iTween Launch(GameObject target, Hashtable args, Kind kind, string method) {
		if (target == null) {
			Debug.LogError("iTween Error: the target GameObject is null.");
			return null;
		}
		tweens.RemoveAll(t => t == null);
		Hashtable clean = new Hashtable();
		if (args != null) foreach (DictionaryEntry e in args) clean[e.Key.ToString().ToLowerInvariant()] = e.Value;
		iTween tween = target.AddComponent<iTween>();
		tween.Setup(kind, method, clean);
		return tween;
	}

	void Setup(Kind kind, string method, Hashtable args) {
		this.kind = kind;
		this.method = method;
		this.args = args;
		type = kind == Kind.Fade ? "camerafade" : kind.ToString().ToLowerInvariant();
		// Only time sets the length here. Real iTween also takes speed in place of time, and a
		// looptype (loop or pingPong) that repeats the tween. This stub ignores both, so each
		// tween runs at most once over its time.
		time = args.Contains("time") ? ToFloat(args["time"]) : 1f;
		delay = args.Contains("delay") ? ToFloat(args["delay"]) : 0f;
		delayLeft = delay;
		local = args.Contains("islocal") && ToBool(args["islocal"]);
		ignoreTimeScale = args.Contains("ignoretimescale") && ToBool(args["ignoretimescale"]);
		easeType = ParseEase(args["easetype"], kind == Kind.Punch ? EaseType.punch : EaseType.easeOutExpo);
		if (!tweens.Contains(this)) tweens.Add(this);

		if ((kind == Kind.Move || kind == Kind.Scale) && method != "by") {
			string key = kind == Kind.Move ? "position" : "scale";
			// MoveTo here reads only position and x, y and z. Real iTween's path argument (a list
			// of points to follow) and its orienttopath and looktarget options are ignored. A
			// MoveTo given only a path therefore drives no axis, and the object stays put.
			if (!args.Contains(key)) axes = new[] { args.Contains("x"), args.Contains("y"), args.Contains("z") };
			if (method == "from") {
				// The object jumps to the given value now and tweens back to where it was.
				to = TweenCurrent();
				from = TweenTarget(to, key);
				TweenSet(from);
			}
		}
		else if (kind == Kind.Value) {
			valueFrom = Normalize(args["from"]);
			valueTo = Normalize(args["to"]);
		}
	}

	void Awake() {
		if (!tweens.Contains(this)) tweens.Add(this);
	}

	void OnDestroy() {
		tweens.Remove(this);
	}

	void Update() {
		if (stopped) return;
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!started) {
			if (delayLeft > 0f) {
				delayLeft -= dt;
				if (delayLeft > 0f) return;
				dt = -delayLeft;
			}
			TweenBegin();
			if (stopped) return;
		}
		elapsed += dt;
		if (elapsed >= time) {
			TweenComplete();
			return;
		}
		float p = elapsed / time;
		TweenApply(p, Ease(easeType, p));
		if (kind != Kind.Value) TweenSend("onupdate", null);
	}

	void TweenBegin() {
		started = isRunning = true;
		foreach (iTween other in GetComponents<iTween>()) {
			if (other == this || !other.started || other.stopped || !TweenConflicts(other)) continue;
			// A shake or punch cut short is put back to rest first, so it leaves no offset behind.
			if (other.kind == Kind.Punch || other.kind == Kind.Shake) other.TweenSet(other.from);
			other.TweenHalt();
		}
		switch (kind) {
			case Kind.Move:
				if (method == "to") { from = TweenCurrent(); to = TweenTarget(from, "position"); }
				else if (method == "by") {
					from = transform.position;
					Vector3 amount = TweenAmount();
					bool world = args.Contains("space") && args["space"] is Space s && s == Space.World;
					to = from + (world ? amount : transform.TransformDirection(amount));
				}
				break;
			case Kind.Scale:
				if (method == "to") { from = TweenCurrent(); to = TweenTarget(from, "scale"); }
				break;
			case Kind.Punch:
			case Kind.Shake:
				from = TweenCurrent();
				to = TweenAmount();
				break;
			case Kind.Fade:
				from = new Vector3(fadeValue, 0f, 0f);
				to = new Vector3(args.Contains("amount") ? ToFloat(args["amount"]) : 0f, 0f, 0f);
				break;
		}
		TweenSend("onstart", null);
	}

	void TweenComplete() {
		TweenApply(1f, 1f, true);
		if (kind != Kind.Value) TweenSend("onupdate", null);
		TweenHalt();
		TweenSend("oncomplete", null);
	}

	void TweenHalt() {
		stopped = true;
		isRunning = false;
		tweens.Remove(this);
		Destroy(this);
	}

	// p is the share of the time gone by, e the eased share; at the end the exact final value is set.
	void TweenApply(float p, float e, bool end = false) {
		switch (kind) {
			case Kind.Move:
			case Kind.Scale:
				TweenSet(end ? to : from + (to - from) * e);
				break;
			case Kind.Punch:
				TweenSet(end ? from : from + to * Punch(p));
				break;
			case Kind.Shake:
				if (end) TweenSet(from);
				else {
					float left = 1f - p;
					TweenSet(from + new Vector3(UnityEngine.Random.Range(-1f, 1f) * to.x, UnityEngine.Random.Range(-1f, 1f) * to.y, UnityEngine.Random.Range(-1f, 1f) * to.z) * left);
				}
				break;
			case Kind.Value:
				object value = end ? valueTo : LerpValue(valueFrom, valueTo, e);
				TweenSend("onupdate", value);
				break;
			case Kind.Fade:
				fadeValue = end ? to.x : from.x + (to.x - from.x) * e;
				break;
		}
	}

	bool TweenConflicts(iTween other) {
		switch (kind) {
			case Kind.Move:
			case Kind.Shake:
				if (other.kind != Kind.Move && other.kind != Kind.Shake) return false;
				break;
			case Kind.Scale:
			case Kind.Punch:
				if (other.kind != Kind.Scale && other.kind != Kind.Punch) return false;
				break;
			case Kind.Value:
				return other.kind == Kind.Value && Equals(args["onupdate"], other.args["onupdate"]) && Equals(args["onupdatetarget"], other.args["onupdatetarget"]);
			default:
				return other.kind == kind;
		}
		for (int i = 0; i < 3; i++) if (axes[i] && other.axes[i]) return true;
		return false;
	}

	Vector3 TweenCurrent() {
		if (kind == Kind.Scale || kind == Kind.Punch) return transform.localScale;
		return local ? transform.localPosition : transform.position;
	}

	// Writes only the axes this tween drives, so tweens on other axes can run beside it.
	void TweenSet(Vector3 v) {
		Vector3 c = TweenCurrent();
		if (axes[0]) c.x = v.x;
		if (axes[1]) c.y = v.y;
		if (axes[2]) c.z = v.z;
		if (kind == Kind.Scale || kind == Kind.Punch) transform.localScale = c;
		else if (local) transform.localPosition = c;
		else transform.position = c;
	}

	Vector3 TweenTarget(Vector3 current, string key) {
		Vector3 v = current;
		if (args.Contains(key)) {
			if (args[key] is Transform t) v = kind == Kind.Scale ? t.localScale : local ? t.localPosition : t.position;
			else v = ToVector3(args[key]);
		}
		if (args.Contains("x")) v.x = ToFloat(args["x"]);
		if (args.Contains("y")) v.y = ToFloat(args["y"]);
		if (args.Contains("z")) v.z = ToFloat(args["z"]);
		return v;
	}

	Vector3 TweenAmount() {
		Vector3 v = args.Contains("amount") ? ToVector3(args["amount"]) : Vector3.zero;
		if (args.Contains("x")) v.x = ToFloat(args["x"]);
		if (args.Contains("y")) v.y = ToFloat(args["y"]);
		if (args.Contains("z")) v.z = ToFloat(args["z"]);
		return v;
	}

	// Sends "onstart"/"onupdate"/"oncomplete" by name to its "...target" object (the tweened object by
	// default) with its "...params" if given.
	void TweenSend(string key, object value) {
		if (!args.Contains(key) || args[key] == null) return;
		string name = args[key] as string ?? args[key].ToString();
		GameObject target = args.Contains(key + "target") ? args[key + "target"] as GameObject : gameObject;
		if (target == null) return;
		if (args.Contains(key + "params")) value = args[key + "params"];
		target.SendMessage(name, value, SendMessageOptions.DontRequireReceiver);
	}

	// Numbers (ints too) tween as floats.
	static object Normalize(object v) {
		if (v is Vector3 || v is Vector2 || v is Color || v == null) return v;
		return ToFloat(v);
	}

	static object LerpValue(object a, object b, float e) {
		if (a is Vector3 va) return va + (ToVector3(b) - va) * e;
		if (a is Vector2 v2) { Vector2 w2 = (Vector2)b; return new Vector2(v2.x + (w2.x - v2.x) * e, v2.y + (w2.y - v2.y) * e); }
		if (a is Color ca) { Color cb = (Color)b; return new Color(ca.r + (cb.r - ca.r) * e, ca.g + (cb.g - ca.g) * e, ca.b + (cb.b - ca.b) * e, ca.a + (cb.a - ca.a) * e); }
		float fa = a == null ? 0f : ToFloat(a), fb = b == null ? 0f : ToFloat(b);
		return fa + (fb - fa) * e;
	}

	static float ToFloat(object o) { return Convert.ToSingle(o, CultureInfo.InvariantCulture); }
	static bool ToBool(object o) { return o is bool b ? b : Convert.ToBoolean(o, CultureInfo.InvariantCulture); }
	static Vector3 ToVector3(object o) {
		if (o is Vector3 v) return v;
		if (o is Vector2 v2) return new Vector3(v2.x, v2.y, 0f);
		if (o is Transform t) return t.position;
		return Vector3.zero;
	}

	static EaseType ParseEase(object o, EaseType fallback) {
		if (o is EaseType e) return e;
		if (o is string s && Enum.TryParse(s, true, out EaseType parsed)) return parsed;
		return fallback;
	}

	// Out and back: 0 at both ends, swinging three half-waves that die away.
	static float Punch(float t) { return Mathf.Sin(t * Mathf.PI * 3f) * (1f - t); }

	static float Bounce(float t) {
		const float n = 7.5625f, d = 2.75f;
		if (t < 1f / d) return n * t * t;
		if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
		if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}

	static float In(float t, float n) { return Mathf.Pow(t, n); }
	static float Out(float t, float n) { return 1f - Mathf.Pow(1f - t, n); }
	static float InOut(float t, float n) { return t < 0.5f ? Mathf.Pow(2f, n - 1f) * Mathf.Pow(t, n) : 1f - Mathf.Pow(2f - 2f * t, n) / 2f; }

	// Maps the share of time gone by (0..1) to the share of the way (0 at the start, 1 at the end).
	static float Ease(EaseType type, float t) {
		const float back = 1.70158f, backInOut = back * 1.525f;
		const float elastic = 2f * Mathf.PI / 3f, elasticInOut = 2f * Mathf.PI / 4.5f;
		switch (type) {
			case EaseType.linear: return t;
			case EaseType.easeInQuad: return In(t, 2f);
			case EaseType.easeOutQuad: return Out(t, 2f);
			case EaseType.easeInOutQuad: return InOut(t, 2f);
			case EaseType.easeInCubic: return In(t, 3f);
			case EaseType.easeOutCubic: return Out(t, 3f);
			case EaseType.easeInOutCubic: return InOut(t, 3f);
			case EaseType.easeInQuart: return In(t, 4f);
			case EaseType.easeOutQuart: return Out(t, 4f);
			case EaseType.easeInOutQuart: return InOut(t, 4f);
			case EaseType.easeInQuint: return In(t, 5f);
			case EaseType.easeOutQuint: return Out(t, 5f);
			case EaseType.easeInOutQuint: return InOut(t, 5f);
			case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
			case EaseType.easeInOutSine: return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
			case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInOutExpo:
				if (t <= 0f || t >= 1f) return t;
				return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
			case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
			case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
			case EaseType.easeInOutCirc:
				return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - Mathf.Pow(2f - 2f * t, 2f)) + 1f) / 2f;
			// Overshoots the end and settles back onto it.
			case EaseType.spring: return 1f - Mathf.Pow(1f - t, 4f) * Mathf.Cos(t * Mathf.PI * 2.5f);
			case EaseType.easeInBounce: return 1f - Bounce(1f - t);
			case EaseType.easeOutBounce: return Bounce(t);
			case EaseType.easeInOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
			case EaseType.easeInBack: return (back + 1f) * t * t * t - back * t * t;
			case EaseType.easeOutBack: { float u = t - 1f; return 1f + (back + 1f) * u * u * u + back * u * u; }
			case EaseType.easeInOutBack:
				return t < 0.5f
					? (4f * t * t * ((backInOut + 1f) * 2f * t - backInOut)) / 2f
					: (Mathf.Pow(2f * t - 2f, 2f) * ((backInOut + 1f) * (2f * t - 2f) + backInOut) + 2f) / 2f;
			case EaseType.easeInElastic:
				if (t <= 0f || t >= 1f) return t;
				return -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((10f * t - 10.75f) * elastic);
			case EaseType.easeOutElastic:
				if (t <= 0f || t >= 1f) return t;
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin((10f * t - 0.75f) * elastic) + 1f;
			case EaseType.easeInOutElastic:
				if (t <= 0f || t >= 1f) return t;
				return t < 0.5f
					? -(Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * elasticInOut)) / 2f
					: Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * elasticInOut) / 2f + 1f;
			case EaseType.punch: return Punch(t);
		}
		return t;
	}
}
