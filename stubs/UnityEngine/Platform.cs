// Stand-in for Unity's Input, Application, Screen, SystemInfo, Handheld and script attributes
// (UnityEngine.dll). Written for this build: no Unity here; Host sets the input for each frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

	/// <summary>
	/// Keeps input as static sets that the host fills between frames. Press and Release queue keys,
	/// and BeginFrame turns the queues into this frame's down, up and held sets and takes the
	/// pending touches. A key pressed with releaseAfter is reported up one frame later.
	/// Application, Screen and SystemInfo mostly give fixed values, and Handheld only records what
	/// it is asked.
	/// </summary>
	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		LeftBracket = 91, Backslash = 92, RightBracket = 93,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		RightShift = 303, LeftShift = 304, LeftControl = 306,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static partial class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> pendingDown = new HashSet<KeyCode>(), pendingUp = new HashSet<KeyCode>(), pendingUpNext = new HashSet<KeyCode>();
		internal static Touch[] pendingTouches;
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] _touches = new Touch[0];

		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool touchSupported { get { return true; } }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static int touchCount { get { return _touches.Length; } }
		public static Touch GetTouch(int index) { return _touches[index]; }
		public static Vector3 acceleration { get; set; }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
		/// <summary>
		/// An axis that was never set reads as 0 here, unlike Unity, which throws for an axis that
		/// isn't set up. GetAxisRaw gives this same unsmoothed value.
		/// </summary>
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out var v) ? v : 0f; }
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

		internal static void Press(KeyCode key, bool releaseAfter) { pendingDown.Add(key); if (releaseAfter) pendingUpNext.Add(key); }
		internal static void Release(KeyCode key) { pendingUp.Add(key); }

		internal static void BeginFrame() {
			down.Clear(); up.Clear();
			foreach (var k in pendingDown) { down.Add(k); held.Add(k); }
			foreach (var k in pendingUp) { up.Add(k); held.Remove(k); }
			pendingDown.Clear(); pendingUp.Clear();
			foreach (var k in pendingUpNext) pendingUp.Add(k);
			pendingUpNext.Clear();
			_touches = pendingTouches ?? new Touch[0];
			pendingTouches = null;
		}
		internal static void EndFrame() { down.Clear(); up.Clear(); }
		internal static void Reset() {
			held.Clear(); down.Clear(); up.Clear(); pendingDown.Clear(); pendingUp.Clear(); pendingUpNext.Clear();
			pendingTouches = null; _touches = new Touch[0]; axes.Clear(); mousePosition = Vector3.zero; multiTouchEnabled = true;
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static partial class Application {
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		public static int targetFrameRate { get; set; } = -1;
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return true; } }
		/// <summary>
		/// The platform is always Android here, unlike Unity, which reports the platform it runs
		/// on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string persistentDataPath { get { return Path.Combine(AppContext.BaseDirectory, "PersistentData"); } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static int levelCount { get { return Enumerable.Range(0, 1000).TakeWhile(i => Host.SceneName(i) != null).Count(); } }

		public static void LoadLevel(string name) { Host.RequestLevel(name); }
		public static void LoadLevel(int index) { var n = Host.SceneName(index); if (n != null) Host.RequestLevel(n); else Debug.LogError("Level " + index + " couldn't be loaded."); }
		public static void OpenURL(string url) { Host.openedUrls.Add(url); Debug.Log("OpenURL " + url); }
		public static void Quit() { Host.Quit(); }
		internal static void Reset() {
			loadedLevelName = ""; loadedLevel = -1; targetFrameRate = -1;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Screen {
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get { return 160f; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public static class SystemInfo {
		public static string deviceUniqueIdentifier { get { return "3fa2c94b71d05e86a9b4c2d17e6f0a58"; } }
		public static string deviceModel { get { return "Host"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	// The device's spinner and vibration: recorded for the host, nothing is shown.
	public static class Handheld {
		public static bool activityIndicatorShown { get; private set; }
		public static AndroidActivityIndicatorStyle activityIndicatorStyle { get; private set; }
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { activityIndicatorStyle = style; }
		public static void StartActivityIndicator() { activityIndicatorShown = true; }
		public static void StopActivityIndicator() { activityIndicatorShown = false; }
		/// <summary>
		/// Vibrate only writes a log line here; nothing vibrates.
		/// </summary>
		public static void Vibrate() { Debug.Log("Vibrate"); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { }
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute {
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type type) { m_Type0 = type; }
		public RequireComponent(Type type, Type type2) { m_Type0 = type; m_Type1 = type2; }
		public RequireComponent(Type type, Type type2, Type type3) { m_Type0 = type; m_Type1 = type2; m_Type2 = type3; }
	}
}
