// Stand-in for the Unity engine's own part (the player loop, scenes, time and input), which only
// the host program and the tests drive. Not part of Unity's API. Written for this build: no Unity here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static partial class Host {
		static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static string pendingLevel;
		static bool inFrame, inFixed;
		static float fixedAccumulator;
		static int idCounter = 1 << 24;

		internal static int frame;
		public static readonly List<string> log = new List<string>();
		public static readonly List<Exception> exceptions = new List<Exception>();
		public static readonly List<string> openedUrls = new List<string>();
		public static event Action<string> onLog;
		public static event Action<string> onLevelLoaded;
		public static bool quitRequested { get; private set; }

		internal static int NextId() { return idCounter++; }
		internal static void Register(GameObject go) { objects.Add(go); }
		internal static void Unregister(GameObject go) { objects.Remove(go); }
		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed && !g.isAsset).ToList(); }

		// Clears every object, coroutine, time, input, prefs and registration (tests call it first).
		public static void Reset() {
			foreach (var go in objects.ToList()) if (go.transform.parent == null) go.DestroyNow();
			objects.Clear(); coroutines.Clear(); destroyQueue.Clear(); scenes.Clear(); resources.Clear();
			log.Clear(); exceptions.Clear(); openedUrls.Clear();
			onLog = null; onLevelLoaded = null;
			pendingLevel = null; inFrame = false; inFixed = false; fixedAccumulator = 0f; quitRequested = false;
			frame = 0;
			Time.Reset(); Input.Reset(); Application.Reset(); PlayerPrefs.Reset(); Resources.Reset(); Random.InitState(12345);
			ResetExtra();
		}
		static partial void ResetExtra();
		static partial void PhysicsStep();

		// A blank prefab: an asset that is no part of the scene until instantiated.
		public static GameObject Prefab(string name) { return new GameObject(name, true); }

		public static void RegisterResource(string path, Object obj) {
			if (obj is GameObject go) { go.isAsset = true; }
			resources[path] = obj;
		}

		public static void RegisterScene(string name, Action build = null) {
			scenes.RemoveAll(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));
			scenes.Add((name, build));
		}
		internal static int SceneIndex(string name) { return scenes.FindIndex(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase)); }
		internal static string SceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].name : null; }

		internal static void RequestLevel(string name) {
			if (SceneIndex(name) < 0) {
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (inFrame) pendingLevel = name; else LoadLevelNow(name);
		}

		static void LoadLevelNow(string name) {
			int index = SceneIndex(name);
			foreach (var go in objects.ToList())
				if (!go.destroyed && !go.isAsset && go.transform.parent == null && !go.keepOnLoad) go.DestroyNow();
			destroyQueue.RemoveAll(d => Object.IsNull(d.obj));
			Application.loadedLevelName = scenes[index].name;
			Application.loadedLevel = index;
			Time.LevelLoaded();
			Debug.Log("Loaded scene " + scenes[index].name);
			scenes[index].build?.Invoke();
			foreach (var mb in Behaviours(false)) mb.Call("OnLevelWasLoaded", index);
			onLevelLoaded?.Invoke(scenes[index].name);
		}

		internal static void ScheduleDestroy(Object obj, float delay) { destroyQueue.Add((obj, Time.time + delay)); }

		internal static void Guard(Action action) {
			try { action(); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static List<MonoBehaviour> Behaviours(bool startedOnly) {
			var list = new List<MonoBehaviour>();
			foreach (var go in SceneObjects()) {
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.components)
					if (c is MonoBehaviour mb && mb.enabled && (!startedOnly || mb.started)) list.Add(mb);
			}
			return list;
		}

		static void Broadcast(string message) {
			foreach (var mb in Behaviours(true))
				if (!mb.destroyed && mb.isActiveAndEnabled && mb.Has(message)) mb.Call(message);
		}

		static void Resume(Coroutine.Wait phase) {
			foreach (var c in coroutines.ToList()) {
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.Finish(); continue; }
				bool ready = false;
				switch (c.wait) {
					case Coroutine.Wait.Frame: ready = phase == Coroutine.Wait.Frame && c.lastFrame != frame; break;
					case Coroutine.Wait.Seconds: ready = phase == Coroutine.Wait.Frame && Time.time >= c.resumeAt; break;
					case Coroutine.Wait.EndOfFrame: ready = phase == Coroutine.Wait.EndOfFrame; break;
					case Coroutine.Wait.Fixed: ready = phase == Coroutine.Wait.Fixed; break;
					case Coroutine.Wait.Other: ready = c.other.done && phase != Coroutine.Wait.Fixed; break;
				}
				if (ready) c.Step();
			}
		}

		// Runs one frame: Start, FixedUpdate steps, Update, Invoke, coroutines, LateUpdate, end of frame, destroys.
		public static void Tick(float deltaTime = 1f / 60f) {
			inFrame = true;
			frame++;
			Time.Advance(deltaTime);
			Input.BeginFrame();
			foreach (var mb in Behaviours(false)) {
				if (mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
				mb.started = true;
				mb.Call("Start");
			}
			fixedAccumulator += Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime) {
				fixedAccumulator -= Time.fixedDeltaTime;
				inFixed = true;
				Broadcast("FixedUpdate");
				PhysicsStep();
				inFixed = false;
				Resume(Coroutine.Wait.Fixed);
			}
			Broadcast("Update");
			foreach (var mb in Behaviours(false)) if (mb.invokes.Count > 0) mb.RunInvokes();
			Resume(Coroutine.Wait.Frame);
			Broadcast("LateUpdate");
			Resume(Coroutine.Wait.EndOfFrame);
			if (pendingLevel != null) { var l = pendingLevel; pendingLevel = null; LoadLevelNow(l); }
			foreach (var d in destroyQueue.Where(d => Time.time >= d.at).ToList()) {
				destroyQueue.Remove(d);
				if (!Object.IsNull(d.obj)) d.obj.DestroyNow();
			}
			Input.EndFrame();
			inFrame = false;
		}

		public static void Tick(int frames, float deltaTime = 1f / 60f) { for (int i = 0; i < frames; i++) Tick(deltaTime); }
		public static void Run(float seconds, float deltaTime = 1f / 60f) {
			float end = Time.unscaledTime + seconds;
			while (Time.unscaledTime < end - 1e-5f) Tick(deltaTime);
		}

		internal static bool fixedStep { get { return inFixed; } }

		// Input that holds for the next frame.
		public static void Click(Vector3 position) { Input.mousePosition = position; Input.Press(KeyCode.Mouse0, true); }
		public static void Click() { Input.Press(KeyCode.Mouse0, true); }
		public static void PressMouse(int button = 0) { Input.Press(KeyCode.Mouse0 + button, false); }
		public static void ReleaseMouse(int button = 0) { Input.Release(KeyCode.Mouse0 + button); }
		public static void PressKey(KeyCode key) { Input.Press(key, true); }
		public static void HoldKey(KeyCode key) { Input.Press(key, false); }
		public static void ReleaseKey(KeyCode key) { Input.Release(key); }
		public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
		public static void SetTouches(params Touch[] touches) { Input.pendingTouches = touches; }
		public static void SetAxis(string axis, float value) { Input.axes[axis] = value; }

		internal static void Quit() {
			quitRequested = true;
			foreach (var mb in Behaviours(false)) mb.Call("OnApplicationQuit");
			PlayerPrefs.Save();
		}
		// The next PlayerPrefs read comes from the saved file, as after a restart of the game.
		public static void ReloadPrefs() { PlayerPrefs.Reload(); }
		public static void Pause(bool paused) { foreach (var mb in Behaviours(false)) mb.Call("OnApplicationPause", paused); }

		internal static void Write(string line) { log.Add(line); onLog?.Invoke(line); }
	}

	public static class Time {
		static float _timeScale = 1f, _deltaTime;
		public static float time { get; private set; }
		public static float deltaTime { get { return Host.fixedStep ? fixedDeltaTime : _deltaTime; } }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Advances only by the delta passed to each Tick, not by the wall clock as in Unity, so it
		/// stands still between frames.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// Returns the frame's time; in Unity it is the time at which the latest fixed step
		/// started.
		/// </summary>
		public static float fixedTime { get { return time; } }
		/// <summary>
		/// Not smoothed: it returns this frame's scaled delta, where Unity averages recent deltas.
		/// </summary>
		public static float smoothDeltaTime { get { return _deltaTime; } }
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static int frameCount { get; private set; }
		public static float timeScale { get { return _timeScale; } set { _timeScale = Mathf.Max(0f, value); } }
		static float levelLoadTime;

		internal static void Advance(float dt) {
			unscaledDeltaTime = dt; unscaledTime += dt; realtimeSinceStartup += dt;
			_deltaTime = Mathf.Min(dt, maximumDeltaTime) * _timeScale;
			time += _deltaTime; frameCount++;
		}
		internal static void LevelLoaded() { levelLoadTime = time; }
		internal static void Reset() {
			time = 0; _deltaTime = 0; unscaledDeltaTime = 0; unscaledTime = 0; realtimeSinceStartup = 0;
			_timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0; levelLoadTime = 0;
		}
	}

	public static class Debug {
		/// <summary>
		/// Always true here; in Unity it is false in a non-development player build.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Host.Write("" + message); }
		/// <summary>
		/// The context object is dropped; Unity keeps it so the log entry links to that object.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Host.Write("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Host.Write("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception e) { Host.exceptions.Add(e); Host.Write("Exception: " + e); }
		public static void LogException(Exception e, Object context) { LogException(e); }
		// Nothing is drawn here: the lines are for the editor's scene view.
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
	}

	public static class Random {
		/// <summary>
		/// A fixed seed, which Host.Reset sets again, so every run draws the same numbers. Unity
		/// seeds differently at each start, and its generator yields other numbers for the same
		/// seed.
		/// </summary>
		static System.Random rng = new System.Random(12345);
		static int _seed = 12345;
		public static int seed { get { return _seed; } set { InitState(value); } }
		public static void InitState(int s) { _seed = s; rng = new System.Random(s); }
		public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		public static float Range(float min, float max) { return min + value * (max - min); }
		public static Vector3 insideUnitSphere { get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); } }
		public static Vector2 insideUnitCircle { get { float a = value * Mathf.PI * 2f, r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
		public static Vector3 onUnitSphere {
			get {
				float z = Range(-1f, 1f), a = value * Mathf.PI * 2f, r = Mathf.Sqrt(1f - z * z);
				return new Vector3(Mathf.Cos(a) * r, Mathf.Sin(a) * r, z);
			}
		}
		public static Quaternion rotation { get { return Quaternion.Euler(value * 360f, value * 360f, value * 360f); } }
	}

	public sealed class TextAsset : Object {
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; internal set; } = "";
		/// <summary>
		/// Re-encodes the text as UTF-8, so a non-text file read this way does not come back byte
		/// for byte; Unity returns the file's raw bytes.
		/// </summary>
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	// Resources: data files under Resources/ load as TextAssets; registered objects load as
	// themselves; any other path is art and loads as a blank placeholder of the asked type.
	public static class Resources {
		static Dictionary<string, string> files;
		static readonly Dictionary<(string, Type), Object> placeholders = new Dictionary<(string, Type), Object>();

		internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static Dictionary<string, string> Files() {
			if (files != null) return files;
			files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if (Directory.Exists(Root))
				foreach (var f in Directory.GetFiles(Root, "*", SearchOption.AllDirectories)) {
					var rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
					var key = rel.Contains('.') ? rel.Substring(0, rel.LastIndexOf('.')) : rel;
					files[key] = f;
				}
			return files;
		}

		internal static void Reset() { placeholders.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type) {
			if (Host.resources.TryGetValue(path, out var reg) && type.IsInstanceOfType(reg)) return reg;
			if ((type == typeof(Object) || type == typeof(TextAsset)) && Files().TryGetValue(path, out var file)) {
				return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
			}
			if (type == typeof(TextAsset)) return null;
			if (placeholders.TryGetValue((path.ToLowerInvariant(), type), out var cached) && !Object.IsNull(cached)) return cached;
			return placeholders[(path.ToLowerInvariant(), type)] = Placeholder(path.Substring(path.LastIndexOf('/') + 1), type);
		}

		static Object Placeholder(string name, Type type) {
			if (type == typeof(Object) || type == typeof(GameObject)) return Host.Prefab(name);
			if (typeof(Component).IsAssignableFrom(type)) return Host.Prefab(name).AddComponent(type);
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		public static T[] LoadAll<T>(string path) where T : Object { return (T[])LoadAll(path, typeof(T)); }
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type type) {
			var prefix = path.TrimEnd('/') + "/";
			var found = Host.resources.Where(r => r.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && type.IsInstanceOfType(r.Value))
				.OrderBy(r => r.Key, StringComparer.Ordinal).Select(r => r.Value).ToList();
			if (type == typeof(Object) || type == typeof(TextAsset))
				foreach (var f in Files().Where(f => f.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).OrderBy(f => f.Key, StringComparer.Ordinal))
					found.Add(Load(f.Key, typeof(TextAsset)));
			var arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}
		/// <summary>
		/// Frees nothing and returns nothing; Unity's version returns an AsyncOperation while it
		/// unloads unreferenced assets.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	// PlayerPrefs: kept in memory, written to a plain file in persistentDataPath on Save and on quit.
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, object> Prefs() {
			if (prefs != null) return prefs;
			prefs = new Dictionary<string, object>();
			if (File.Exists(FilePath))
				foreach (var line in File.ReadAllLines(FilePath)) {
					var p = line.Split('\t');
					if (p.Length < 3) continue;
					var v = Uri.UnescapeDataString(p[2]);
					var k = Uri.UnescapeDataString(p[1]);
					prefs[k] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : v;
				}
			return prefs;
		}

		internal static void Reset() {
			prefs = new Dictionary<string, object>();
			dirty = true;
			if (File.Exists(FilePath)) File.Delete(FilePath);
		}
		// Drops what is in memory so the next read comes from the saved file, as after a restart.
		internal static void Reload() { prefs = null; }

		// The file is rewritten on Save only after a change (the game saves on every set, some scripts every frame).
		static bool dirty = true;
		static void Set(string key, object value) { if (!Prefs().TryGetValue(key, out var old) || !old.Equals(value)) { prefs[key] = value; dirty = true; } }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0) { return Prefs().TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Prefs().TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Prefs().TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Prefs().ContainsKey(key); }
		public static void DeleteKey(string key) { dirty |= Prefs().Remove(key); }
		public static void DeleteAll() { Prefs().Clear(); dirty = true; }
		public static void Save() {
			if (!dirty) return;
			dirty = false;
			Directory.CreateDirectory(Application.persistentDataPath);
			var inv = System.Globalization.CultureInfo.InvariantCulture;
			File.WriteAllLines(FilePath, Prefs().Select(p =>
				(p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(p.Key) + "\t" +
				Uri.EscapeDataString(Convert.ToString(p.Value, inv))));
		}
	}
}
