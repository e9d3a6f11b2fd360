// Stand-in for Unity's rendering API (Camera, renderers, Material, Shader, textures, Sprite, Mesh,
// TextMesh, Light, lightmaps), written for this build: no Unity here. Nothing is drawn; the objects
// keep the values set on them, and the camera's screen/world conversions use a plain projection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {


	/// <summary>
	/// Keeps the values set on cameras, renderers, materials, textures, meshes and lights, and
	/// draws nothing. The camera converts between screen, viewport and world points with a plain
	/// perspective or orthographic projection around its transform, and it takes pixel sizes from
	/// Screen. Renderers and mesh filters hand out the shared objects until material, materials or
	/// mesh is read, and from then on they use their own copies. A cloned Material copies its
	/// property values the first time they are touched.
	/// </summary>
	public sealed class Camera : Behaviour {
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		float _aspect = -1f;
		public float aspect { get { return _aspect > 0f ? _aspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } set { _aspect = value; } }
		public void ResetAspect() { _aspect = -1f; }

		public Rect pixelRect {
			get { var r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		public static Camera main {
			get {
				foreach (var go in Host.SceneObjects())
					if (go.activeInHierarchy && go.tag == "MainCamera")
						foreach (var c in go.GetComponents<Camera>()) if (c.enabled) return c;
				return null;
			}
		}
		// The camera that is rendering; nothing renders here, so it is set only while a host or test says so.
		public static Camera current { get; set; }
		public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>(); } }
		public static int allCamerasCount { get { return allCameras.Length; } }

		public Matrix4x4 projectionMatrix {
			get {
				if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
				float h = orthographicSize, w = h * aspect;
				return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
			}
		}
		// Camera space looks down -z, as in Unity.
		public Matrix4x4 worldToCameraMatrix { get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; } }
		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		// Camera-local point (z forward) for a viewport point at distance z.
		Vector3 ViewportToLocal(Vector3 v) {
			float nx = v.x * 2f - 1f, ny = v.y * 2f - 1f;
			if (orthographic) return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, v.z);
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(nx * t * aspect * v.z, ny * t * v.z, v.z);
		}
		Vector3 LocalToViewport(Vector3 l) {
			if (orthographic) return new Vector3((l.x / (orthographicSize * aspect) + 1f) * 0.5f, (l.y / orthographicSize + 1f) * 0.5f, l.z);
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), z = Mathf.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
			return new Vector3((l.x / (z * t * aspect) + 1f) * 0.5f, (l.y / (z * t) + 1f) * 0.5f, l.z);
		}
		Vector3 ScreenToViewport(Vector3 s) { var r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		Vector3 ViewportToScreen(Vector3 v) { var r = pixelRect; return new Vector3(v.x * r.width + r.x, v.y * r.height + r.y, v.z); }

		public Vector3 ViewportToWorldPoint(Vector3 v) { return transform.position + transform.rotation * ViewportToLocal(v); }
		public Vector3 WorldToViewportPoint(Vector3 p) { return LocalToViewport(Quaternion.Inverse(transform.rotation) * (p - transform.position)); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewport(s)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreen(WorldToViewportPoint(p)); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { return ScreenToViewport(s); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return ViewportToScreen(v); }
		public Ray ViewportPointToRay(Vector3 v) {
			var near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			var dir = orthographic ? transform.forward : near - transform.position;
			return new Ray(near, dir);
		}
		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewport(s)); }
		/// <summary>
		/// Render draws nothing in this stub, unlike Unity, which renders the camera once.
		/// </summary>
		public void Render() { }
	}

	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
	public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

	public class Renderer : Component {
		Material[] _materials = new Material[0];
		bool instanced;
		MaterialPropertyBlock block;
		public bool enabled { get; set; } = true;
		/// <summary>
		/// Here a renderer counts as visible whenever it is enabled and its object is active. Unity
		/// counts it as visible only while some camera sees it.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public bool receiveShadows { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public bool castShadows { get { return shadowCastingMode != ShadowCastingMode.Off; } set { shadowCastingMode = value ? ShadowCastingMode.On : ShadowCastingMode.Off; } }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);

		internal override void ResetEngineState() { _materials = (Material[])_materials.Clone(); instanced = false; }

		public Material sharedMaterial {
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set { if (_materials.Length == 0) _materials = new Material[1]; else _materials = (Material[])_materials.Clone(); _materials[0] = value; instanced = false; }
		}
		public Material[] sharedMaterials { get { return (Material[])_materials.Clone(); } set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); instanced = false; } }
		// As in Unity, reading material(s) gives this renderer its own copies of the shared ones.
		public Material material {
			get { Own(); return sharedMaterial; }
			set { sharedMaterial = value; instanced = true; }
		}
		public Material[] materials {
			get { Own(); return sharedMaterials; }
			set { sharedMaterials = value; instanced = true; }
		}
		void Own() {
			if (instanced) return;
			if (_materials.Length == 0) _materials = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } };
			_materials = _materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
			instanced = true;
		}

		public virtual Bounds bounds {
			get {
				var mf = GetComponent<MeshFilter>();
				var local = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				return Geometry.WorldBounds(transform, local.center, local.size);
			}
		}
		public void SetPropertyBlock(MaterialPropertyBlock properties) { block = properties == null ? null : properties.Copy(); }
		public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.Clear(); if (block != null) dest.CopyFrom(block); }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer {
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public SkinQuality quality { get; set; }
		public Bounds localBounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
		public override Bounds bounds { get { return Geometry.WorldBounds(transform, localBounds.center, localBounds.size); } }
	}

	public sealed class SpriteRenderer : Renderer {
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public override Bounds bounds {
			get {
				if (sprite == null) return new Bounds(transform.position, Vector3.zero);
				var b = sprite.bounds;
				return Geometry.WorldBounds(transform, b.center, b.size);
			}
		}
	}

	internal static class Geometry {
		// The world axis-aligned box around a local box under a transform.
		public static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size) {
			var m = t.localToWorldMatrix;
			var e = size * 0.5f;
			var b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
			return b;
		}
	}

	public sealed class Shader : Object {
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		public Shader() { }
		// Shaders are art: Find gives a named placeholder, the same one for the same name.
		public static Shader Find(string name) {
			// The name is never checked against real shaders, so this never gives null, unlike
			// Unity, which does for a name it doesn't know.
			if (!found.TryGetValue(name, out var s) || s == null) found[name] = s = new Shader { name = name };
			return s;
		}
		public static int PropertyToID(string name) {
			if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
			return id;
		}
		/// <summary>
		/// Every shader reports support here, unlike Unity, which checks the device.
		/// </summary>
		public bool isSupported { get { return true; } }
	}

	// Named values kept for Material and MaterialPropertyBlock.
	public class MaterialPropertyBlock {
		internal Dictionary<string, object> values = new Dictionary<string, object>();
		internal MaterialPropertyBlock Copy() { var b = new MaterialPropertyBlock(); b.CopyFrom(this); return b; }
		internal void CopyFrom(MaterialPropertyBlock o) { foreach (var kv in o.values) values[kv.Key] = kv.Value; }
		internal T Get<T>(string name, T fallback) { return values.TryGetValue(name, out var v) && v is T t ? t : fallback; }
		public bool isEmpty { get { return values.Count == 0; } }
		public void Clear() { values.Clear(); }
		public void SetFloat(string name, float value) { values[name] = value; }
		public void SetColor(string name, Color value) { values[name] = value; }
		public void SetVector(string name, Vector4 value) { values[name] = value; }
		public void SetTexture(string name, Texture value) { values[name] = value; }
		public void SetMatrix(string name, Matrix4x4 value) { values[name] = value; }
		public void AddFloat(string name, float value) { SetFloat(name, value); }
		public void AddColor(string name, Color value) { SetColor(name, value); }
		public void AddVector(string name, Vector4 value) { SetVector(name, value); }
		public void AddTexture(string name, Texture value) { SetTexture(name, value); }
		public float GetFloat(string name) { return Get(name, 0f); }
		public Color GetColor(string name) { return Get(name, default(Color)); }
		public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
	}

	public class Material : Object {
		MaterialPropertyBlock props = new MaterialPropertyBlock();
		int owner;
		HashSet<string> keywords = new HashSet<string>();
		public Material(Shader shader) { this.shader = shader; owner = GetInstanceID(); }
		public Material(Material source) {
			owner = GetInstanceID();
			if (source == null) return;
			shader = source.shader; name = source.name; renderQueue = source.renderQueue;
			props.CopyFrom(source.Props);
			keywords.UnionWith(source.keywords);
		}
		public Material(string contents) : this(Shader.Find("Standard")) { }
		Material() : this(Shader.Find("Standard")) { }

		// Object.Instantiate copies members and then names the copy: the copy takes its own values here.
		public override string name { get { return base.name; } set { base.name = value; Own(); } }
		MaterialPropertyBlock Props { get { Own(); return props; } }
		void Own() {
			if (props == null || owner == GetInstanceID()) return;
			props = props.Copy(); keywords = new HashSet<string>(keywords); owner = GetInstanceID();
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;
		public string[] shaderKeywords { get { return keywords.ToArray(); } set { keywords.Clear(); if (value != null) keywords.UnionWith(value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		// Without shader data, a material has the properties that were set on it, plus _Color and _MainTex.
		public bool HasProperty(string name) { return name == "_Color" || name == "_MainTex" || Props.values.ContainsKey(name); }
		public void SetFloat(string name, float value) { Props.SetFloat(name, value); }
		public float GetFloat(string name) { var v = Props.values.TryGetValue(name, out var o) ? o : null; return v is float f ? f : v is int i ? i : 0f; }
		public void SetInt(string name, int value) { Props.SetFloat(name, value); }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetColor(string name, Color value) { Props.SetColor(name, value); }
		public Color GetColor(string name) { return Props.Get(name, name == "_Color" ? Color.white : default(Color)); }
		public void SetVector(string name, Vector4 value) { Props.SetVector(name, value); }
		public Vector4 GetVector(string name) { return Props.GetVector(name); }
		public void SetTexture(string name, Texture value) { Props.SetTexture(name, value); }
		public Texture GetTexture(string name) { return Props.GetTexture(name); }
		public void SetMatrix(string name, Matrix4x4 value) { Props.SetMatrix(name, value); }
		/// <summary>
		/// Offset and scale are kept under their own keys, so GetVector(name + "_ST") does not see
		/// them here. Unity packs both into that vector.
		/// </summary>
		public void SetTextureOffset(string name, Vector2 value) { Props.values[name + "_ST.offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return Props.Get(name + "_ST.offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 value) { Props.values[name + "_ST.scale"] = value; }
		public Vector2 GetTextureScale(string name) { return Props.Get(name + "_ST.scale", Vector2.one); }
		public void EnableKeyword(string k) { keywords.Add(k); }
		public void DisableKeyword(string k) { keywords.Remove(k); }
		public bool IsKeywordEnabled(string k) { return keywords.Contains(k); }
		public void CopyPropertiesFromMaterial(Material m) { props = m.Props.Copy(); owner = GetInstanceID(); }
	}

	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object {
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public sealed class Texture2D : Texture {
		Color[] pixels = new Color[0];
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			this.width = width; this.height = height; this.format = format;
			pixels = new Color[Math.Max(0, width * height)];
		}
		Texture2D() { }
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); t.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray()); return t; } }
		public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); t.SetPixels(Enumerable.Repeat(Color.black, 16).ToArray()); return t; } }
		bool In(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height && pixels.Length == width * height; }
		public void SetPixel(int x, int y, Color c) { if (In(x, y)) pixels[y * width + x] = c; }
		public Color GetPixel(int x, int y) { return In(x, y) ? pixels[y * width + x] : default(Color); }
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		/// <summary>
		/// Apply uploads nothing in this stub; the pixels stay only in the array.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public bool Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; return true; }
	}

	public sealed class Sprite : Object {
		Sprite() { }
		public Rect rect { get; private set; }
		public Texture2D texture { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Rect textureRect { get { return rect; } }
		public Vector4 border { get; private set; }
		public Bounds bounds {
			get {
				var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
				var center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		}
	}

	public sealed class Mesh : Object {
		Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
		Vector4[] _tangents = new Vector4[0];
		Vector2[] _uv = new Vector2[0], _uv2 = new Vector2[0];
		Color[] _colors = new Color[0];
		List<int[]> subMeshes = new List<int[]> { new int[0] };
		Bounds? _bounds;
		public Mesh() { }
		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); _bounds = null; } }
		public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])value.Clone(); } }
		public Vector4[] tangents { get { return (Vector4[])_tangents.Clone(); } set { _tangents = (Vector4[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
		public Vector2[] uv2 { get { return (Vector2[])_uv2.Clone(); } set { _uv2 = (Vector2[])value.Clone(); } }
		public Vector2[] uv1 { get { return uv2; } set { uv2 = value; } }
		public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = (Color[])value.Clone(); } }
		public int vertexCount { get { return _vertices.Length; } }
		public int[] triangles { get { return subMeshes.SelectMany(s => s).ToArray(); } set { subMeshes = new List<int[]> { (int[])value.Clone() }; } }
		public int subMeshCount {
			get { return subMeshes.Count; }
			set { while (subMeshes.Count < value) subMeshes.Add(new int[0]); if (value > 0 && subMeshes.Count > value) subMeshes.RemoveRange(value, subMeshes.Count - value); }
		}
		public int[] GetTriangles(int submesh) { return (int[])subMeshes[submesh].Clone(); }
		public void SetTriangles(int[] tris, int submesh) { subMeshCount = Math.Max(subMeshCount, submesh + 1); subMeshes[submesh] = (int[])tris.Clone(); }
		public int[] GetTriangleStrip(int submesh) { return GetTriangles(submesh); }
		public void SetTriangleStrip(int[] tris, int submesh) { SetTriangles(tris, submesh); }
		public Bounds bounds { get { if (_bounds == null) RecalculateBounds(); return _bounds.Value; } set { _bounds = value; } }
		public void RecalculateBounds() {
			if (_vertices.Length == 0) { _bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			var b = new Bounds(_vertices[0], Vector3.zero);
			foreach (var v in _vertices) b.Encapsulate(v);
			_bounds = b;
		}
		/// <summary>
		/// Every normal becomes a zero vector here, unlike Unity, which works normals out from the
		/// triangles.
		/// </summary>
		public void RecalculateNormals() { _normals = new Vector3[_vertices.Length]; }
		public void Optimize() { }
		public void Clear() { _vertices = new Vector3[0]; _normals = new Vector3[0]; _tangents = new Vector4[0]; _uv = new Vector2[0]; _uv2 = new Vector2[0]; _colors = new Color[0]; subMeshes = new List<int[]> { new int[0] }; _bounds = null; }
	}

	public sealed class MeshFilter : Component {
		Mesh _mesh;
		bool owned;
		public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; owned = false; } }
		// As in Unity, reading mesh gives this filter its own copy of the shared mesh.
		public Mesh mesh {
			get { if (!owned) { _mesh = _mesh == null ? new Mesh() : Object.Instantiate(_mesh); owned = true; } return _mesh; }
			set { _mesh = value; owned = true; }
		}
		internal override void ResetEngineState() { owned = false; }
	}

	public enum TextAlignment { Left, Center, Right }

	public sealed class TextMesh : Component {
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public Font font { get; set; }
		public bool richText { get; set; } = true;
	}

	public enum LightType { Spot, Directional, Point, Area }

	public sealed class Light : Behaviour {
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
		public int cullingMask { get; set; } = -1;
	}

	public sealed class LightmapData {
		public Texture2D lightmapFar { get; set; }
		public Texture2D lightmapNear { get; set; }
		public Texture2D lightmapColor { get { return lightmapFar; } set { lightmapFar = value; } }
		public Texture2D lightmapDir { get { return lightmapNear; } set { lightmapNear = value; } }
	}

	public enum LightmapsMode { NonDirectional = 0, CombinedDirectional = 1, SeparateDirectional = 2, Single = 0, Dual = 1, Directional = 2 }

	public static class LightmapSettings {
		static LightmapData[] _lightmaps = new LightmapData[0];
		public static LightmapData[] lightmaps { get { return (LightmapData[])_lightmaps.Clone(); } set { _lightmaps = value == null ? new LightmapData[0] : (LightmapData[])value.Clone(); } }
		public static LightmapsMode lightmapsMode { get; set; }
		internal static void Reset() { _lightmaps = new LightmapData[0]; lightmapsMode = LightmapsMode.NonDirectional; }
	}
}
