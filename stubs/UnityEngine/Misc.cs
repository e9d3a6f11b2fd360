// Stand-in for Unity's immediate-mode GUI types, Gizmos, NavMeshAgent, the legacy Component
// shortcuts and the UnityEngine.UI namespace, written for this build: no Unity here. Nothing is
// drawn; a NavMeshAgent walks straight at its destination once per fixed step.
namespace UnityEngine {

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public sealed class Font : Object {
		public Font() { }
		public Font(string name) { this.name = name; }
		public Material material { get; set; }
		public bool dynamic { get { return true; } }
		public int fontSize { get; set; }
	}

	public class GUIContent {
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
		public string text { get; set; } = "";
		public Texture image { get; set; }
		public static GUIContent none { get { return new GUIContent(); } }
	}

	public class GUIStyleState {
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}

	public class GUIStyle {
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) {
			if (other == null) return;
			name = other.name; alignment = other.alignment; fontSize = other.fontSize; fontStyle = other.fontStyle; font = other.font;
			wordWrap = other.wordWrap; richText = other.richText; clipping = other.clipping;
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
		}
		public string name { get; set; } = "";
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public Font font { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; } = true;
		public bool clipping { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();
		public static GUIStyle none { get { return new GUIStyle(); } }
	}

	// OnGUI is not called here; these draw nothing, and a button is never pressed.
	public static class GUI {
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static int depth { get; set; }
		public static bool enabled { get; set; } = true;
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		public static void DrawTexture(Rect position, Texture image) { }
	}

	// Gizmos are drawn only in the editor's scene view: no-ops here.
	public static class Gizmos {
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawRay(Ray r) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}

	public sealed class NavMeshAgent : Behaviour, ITimed {
		Vector3 _destination;
		public float speed { get; set; } = 3.5f;
		/// <summary>
		/// Stored but never read, so the agent starts and stops at full speed, whereas Unity's
		/// agent speeds up and slows down by its acceleration.
		/// </summary>
		public float acceleration { get; set; } = 8f;
		public float stoppingDistance { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public bool isStopped { get; set; }
		public bool hasPath { get; private set; }
		/// <summary>
		/// Always false, because SetDestination takes effect at once with no path search, whereas
		/// Unity may spend frames computing a path while this reads true.
		/// </summary>
		public bool pathPending { get { return false; } }
		/// <summary>
		/// Always true in this stub, whereas Unity gives false for an agent not placed on a
		/// NavMesh.
		/// </summary>
		public bool isOnNavMesh { get { return true; } }
		public Vector3 velocity { get; set; }
		public Vector3 nextPosition { get { return transform.position; } set { transform.position = value; } }
		public Vector3 destination { get { return hasPath ? _destination : transform.position; } set { SetDestination(value); } }
		public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, _destination) : 0f; } }

		/// <summary>
		/// Always returns true and searches no path, so even a point off any mesh is accepted and
		/// walked to in a straight line.
		/// </summary>
		public bool SetDestination(Vector3 target) { _destination = target; hasPath = true; return true; }
		public void ResetPath() { hasPath = false; velocity = Vector3.zero; }
		public void Stop() { isStopped = true; velocity = Vector3.zero; }
		public void Resume() { isStopped = false; }
		public bool Warp(Vector3 newPosition) { transform.position = newPosition; ResetPath(); return true; }

		// A straight walk at speed, no mesh: it stops within stoppingDistance of the destination.
		void ITimed.Step(float dt) {
			if (!isActiveAndEnabled || !hasPath || isStopped) { velocity = Vector3.zero; return; }
			var to = _destination - transform.position;
			float dist = to.magnitude, step = Mathf.Min(speed * dt, Mathf.Max(0f, dist - stoppingDistance));
			if (step <= 0f) { velocity = Vector3.zero; return; }
			velocity = to / dist * speed;
			if (updatePosition) transform.position += to / dist * step;
			var flat = new Vector3(to.x, 0f, to.z);
			// The facing snaps to the direction of travel in one step, whereas Unity turns the
			// agent at its angularSpeed.
			if (updateRotation && flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
		}
	}

	// Unity 4's shortcut properties that the game still calls.
	public partial class Component {
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	}
}

namespace UnityEngine.UI {
	// Unity's UI kit is not used by the game; the namespace exists for its using directive.
	internal static class Placeholder { }
}
