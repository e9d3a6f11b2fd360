// Stand-in for Unity's object model (UnityEngine.dll): Object, GameObject, Component, Behaviour.
// Written for this build: no Unity here. Host drives the lifecycle; see Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object {
		static int nextId = 1;
		internal bool destroyed;
		readonly int instanceId = nextId++;
		string _name = "";

		public virtual string name { get { return _name; } set { _name = value; } }
		public int GetInstanceID() { return instanceId; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override int GetHashCode() { return instanceId; }

		// Instantiate: a deep copy of a GameObject hierarchy with references inside the copy pointing into it.
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			return (T)Instantiate((Object)original, position, rotation);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Clone(original, null, t => { t.position = position; t.rotation = rotation; });
		}
		public static Object Instantiate(Object original, Transform parent) {
			return Clone(original, null, t => { if (parent != null) t.SetParent(parent, false); });
		}
		public static Object Instantiate(Object original) { return Clone(original, null, null); }

		static Object Clone(Object original, Transform parent, Action<Transform> place) {
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null) {
				// Only a shallow field copy is made here, so arrays, lists and referenced objects
				// stay shared with the original, whereas Unity's Instantiate copies the serialized
				// data of an object such as a ScriptableObject or Material.
				var plain = (Object)original.MemberwiseClone();
				plain.destroyed = false;
				typeof(Object).GetField("instanceId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(plain, nextId++);
				plain.name = original.name + "(Clone)";
				return plain;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var copyRoot = GameObject.CopyShell(srcGo, map);
			copyRoot.name = srcGo.name + "(Clone)";
			foreach (var pair in map.ToList()) {
				if (pair.Value is Component c && !(c is Transform)) RemapFields(c, map);
			}
			if (place != null) place(copyRoot.transform);
			copyRoot.ActivateNew();
			return original is GameObject ? copyRoot : map[original];
		}

		static void RemapFields(object target, Dictionary<Object, Object> map) {
			// Object references are remapped only in fields declared on the component's own class
			// chain and in arrays or List<T> of Objects. References held inside nested
			// serializable class instances keep pointing at the original, whereas Unity remaps
			// those as well.
			for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					var v = f.GetValue(target);
					if (v == null) continue;
					if (v is Object o) {
						if (map.TryGetValue(o, out var m)) f.SetValue(target, m);
					} else if (v is IList list && !(v is string) && IsObjectList(f.FieldType)) {
						IList copy;
						if (v is Array arr) copy = (IList)arr.Clone();
						else copy = (IList)Activator.CreateInstance(v.GetType(), list);
						for (int i = 0; i < copy.Count; i++)
							if (copy[i] is Object e && map.TryGetValue(e, out var me)) copy[i] = me;
						f.SetValue(target, copy);
					} else if (v is Array plainArray) {
						f.SetValue(target, plainArray.Clone());
					} else if (v is IDictionary || (v is IList && v.GetType().IsGenericType)) {
						// Other containers are the copy's own too, as Unity's serialization or the field initializer makes them.
						f.SetValue(target, Activator.CreateInstance(v.GetType(), v));
					}
				}
			}
		}

		static bool IsObjectList(Type t) {
			if (t.IsArray) return typeof(Object).IsAssignableFrom(t.GetElementType());
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(t.GetGenericArguments()[0]);
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) {
			if (IsNull(obj)) return;
			Host.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) {
			if (IsNull(obj)) return;
			// allowDestroyingAssets is ignored and an asset is destroyed like any other object,
			// whereas Unity refuses to destroy an asset unless that flag is true.
			obj.DestroyNow();
		}
		public static void DestroyObject(Object obj) { Destroy(obj); }

		internal virtual void DestroyNow() { destroyed = true; }

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) {
			var found = new List<Object>();
			foreach (var go in Host.SceneObjects()) {
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				foreach (var c in go.components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) found.Add(c);
			}
			var arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}
	}

	public sealed partial class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		internal bool isAsset;
		bool _activeSelf = true;
		Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false) {
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool asset) {
			this.name = name;
			isAsset = asset;
			_transform = new Transform();
			_transform.Attach(this);
			components.Add(_transform);
			Host.Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return _transform; } }
		/// <summary>
		/// Any string is accepted here, whereas setting a tag that is not defined in the tag list
		/// throws in Unity.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// No range check in this stub, whereas Unity accepts only layers 0 to 31 and logs an error
		/// otherwise.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return _activeSelf; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public bool activeInHierarchy {
			get {
				if (destroyed || !_activeSelf) return false;
				var p = _transform.parent;
				return p == null ? !isAsset : p.gameObject.activeInHierarchy;
			}
		}
		/// <summary>
		/// Plain string equality, so an undefined tag simply gives false, whereas Unity reports an
		/// error for it.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value) {
			if (_activeSelf == value) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			bool now = activeInHierarchy;
			if (was != now) PropagateActive(now);
		}

		internal void PropagateActive(bool now) {
			foreach (var c in components.ToArray()) {
				if (!(c is MonoBehaviour mb) || c.destroyed) continue;
				if (now) { mb.EnsureAwake(); if (mb.enabled) mb.CallEnable(); }
				else { if (mb.enabled && mb.awoken) mb.CallDisable(); mb.StopAllCoroutines(); }
			}
			foreach (var child in _transform.children.ToArray())
				if (child.gameObject._activeSelf) child.gameObject.PropagateActive(now);
		}

		// Runs Awake/OnEnable on a freshly built copy (Instantiate), in hierarchy order.
		internal void ActivateNew() { if (activeInHierarchy) PropagateActive(true); }

		internal static GameObject CopyShell(GameObject src, Dictionary<Object, Object> map) {
			var go = new GameObject(src.name, false);
			go.isAsset = false;
			go.tag = src.tag; go.layer = src.layer; go._activeSelf = src._activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.CopyLocal(src.transform);
			foreach (var c in src.components) {
				if (c is Transform) continue;
				var copy = c.CloneFor(go);
				map[c] = copy;
				go.components.Add(copy);
			}
			foreach (var child in src.transform.children) {
				var cc = CopyShell(child.gameObject, map);
				cc.transform.SetParentRaw(go.transform);
			}
			return go;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			// There is no DisallowMultipleComponent check and no guard against a second Transform,
			// whereas Unity refuses to add either.
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (rt != null && GetComponent(rt) == null) AddComponent(rt);
			if (c is MonoBehaviour mb && activeInHierarchy) {
				mb.EnsureAwake();
				if (mb.enabled && !mb.destroyed) mb.CallEnable();
			}
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) {
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type) {
			foreach (var c in components) if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return Typed(components.Where(c => !c.destroyed && type.IsInstanceOfType(c)), type); }

		internal IEnumerable<Component> InChildren(bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) yield break;
			foreach (var c in components) if (!c.destroyed) yield return c;
			foreach (var child in _transform.children.ToArray())
				foreach (var c in child.gameObject.InChildren(includeInactive)) yield return c;
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive) {
			return InChildren(includeInactive).FirstOrDefault(c => type.IsInstanceOfType(c));
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return InChildren(includeInactive).OfType<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) {
			return Typed(InChildren(includeInactive).Where(c => type.IsInstanceOfType(c)), type);
		}
		public T GetComponentInParent<T>() {
			for (var t = _transform; t != null; t = t.parent) {
				if (!t.gameObject.activeInHierarchy) continue;
				var c = t.gameObject.GetComponent(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false) {
			var list = new List<T>();
			for (var t = _transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		static Component[] Typed(IEnumerable<Component> items, Type type) {
			var list = items.ToList();
			var arr = Array.CreateInstance(type.IsSubclassOf(typeof(Component)) || type == typeof(Component) ? type : typeof(Component), list.Count);
			for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
			return (Component[])arr;
		}

		// Messages by reflection, any access level, on every MonoBehaviour of this object.
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) {
			bool any = false;
			foreach (var go in Descendants()) any |= go.Deliver(methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			bool any = false;
			for (var t = _transform; t != null; t = t.parent) any |= t.gameObject.Deliver(methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		IEnumerable<GameObject> Descendants() {
			if (!activeInHierarchy) yield break;
			yield return this;
			foreach (var child in _transform.children.ToArray())
				foreach (var go in child.gameObject.Descendants()) yield return go;
		}

		internal bool Deliver(string methodName, object value) {
			if (!activeInHierarchy) return false;
			bool any = false;
			foreach (var c in components.ToArray()) {
				if (!(c is MonoBehaviour mb) || c.destroyed) continue;
				var m = Messages.Find(c.GetType(), methodName, value);
				if (m == null) continue;
				any = true;
				var args = m.GetParameters().Length == 0 ? null : new[] { Messages.Convert(value, m.GetParameters()[0].ParameterType) };
				Host.Guard(() => {
					var r = m.Invoke(mb, args);
					if (r is IEnumerator e) mb.StartCoroutine(e);
				});
			}
			return any;
		}

		public static GameObject Find(string name) {
			if (string.IsNullOrEmpty(name)) return null;
			string path = name.TrimStart('/');
			string first = path.Split('/')[0];
			foreach (var go in Host.SceneObjects()) {
				if (!go.activeInHierarchy) continue;
				if (path.Contains("/")) {
					if (go.transform.parent == null && go.name == first) {
						var t = go.transform.Find(path.Substring(first.Length + 1));
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				} else if (go.name == name) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) {
			// An undefined tag just finds nothing here, whereas Unity throws for it.
			return Host.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Host.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}

		internal override void DestroyNow() {
			if (destroyed) return;
			bool wasActive = activeInHierarchy;
			foreach (var child in _transform.children.ToArray()) child.gameObject.DestroyNow();
			foreach (var c in components.ToArray()) {
				if (c is MonoBehaviour mb) {
					if (wasActive && mb.enabled && mb.awoken) mb.CallDisable();
					mb.StopAllCoroutines();
					mb.CancelInvoke();
					if (mb.awoken) mb.Call("OnDestroy");
				}
				c.destroyed = true;
			}
			if (_transform.parent != null) _transform.SetParentRaw(null);
			destroyed = true;
			Host.Unregister(this);
		}
	}

	public partial class Component : Object {
		GameObject _gameObject;
		internal void Attach(GameObject go) { _gameObject = go; }
		internal virtual Component CloneFor(GameObject go) {
			// MemberwiseClone copies every field, serialized or not, whereas Unity's Instantiate
			// copies only serialized fields and leaves non-serialized ones at their initializer
			// values.
			var c = (Component)MemberwiseClone();
			typeof(Object).GetField("instanceId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, Host.NextId());
			c._gameObject = go;
			c.ResetEngineState();
			return c;
		}
		internal virtual void ResetEngineState() { }

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
		public bool CompareTag(string t) { return _gameObject.tag == t; }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return _gameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return _gameObject.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return _gameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _gameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { _gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value) { _gameObject.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { _gameObject.BroadcastMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			_gameObject.SendMessageUpwards(methodName, value, options);
		}

		internal override void DestroyNow() {
			if (destroyed) return;
			// Destroying a Transform destroys its whole GameObject here, whereas Unity refuses and
			// logs that destroying the transform component is not allowed.
			if (this is Transform) { _gameObject.DestroyNow(); return; }
			if (this is MonoBehaviour mb) {
				if (_gameObject.activeInHierarchy && mb.enabled && mb.awoken) mb.CallDisable();
				mb.StopAllCoroutines();
				mb.CancelInvoke();
				if (mb.awoken) mb.Call("OnDestroy");
			}
			destroyed = true;
			_gameObject.components.Remove(this);
		}
	}

	public class Behaviour : Component {
		bool _enabled = true;
		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.awoken) {
					if (value) mb.CallEnable(); else mb.CallDisable();
				}
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
	}

	// Finds message methods by name on any access level, walking up the class chain.
	internal static class Messages {
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static MethodInfo[] All(Type type, string name) {
			if (cache.TryGetValue((type, name), out var found)) return found;
			var list = new List<MethodInfo>();
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				list.AddRange(t.GetMethods(Flags).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
			return cache[(type, name)] = list.ToArray();
		}

		public static MethodInfo Find(Type type, string name, object value) {
			var all = All(type, name);
			if (value != null) {
				var one = all.FirstOrDefault(m => m.GetParameters().Length == 1 && Fits(value, m.GetParameters()[0].ParameterType));
				if (one != null) return one;
			}
			return all.FirstOrDefault(m => m.GetParameters().Length == 0) ?? all.FirstOrDefault(m => m.GetParameters().Length == 1 && Fits(value, m.GetParameters()[0].ParameterType));
		}

		static bool Fits(object value, Type t) {
			if (value == null) return !t.IsValueType;
			if (t.IsInstanceOfType(value)) return true;
			return value is IConvertible && (t.IsPrimitive || t.IsEnum);
		}

		public static object Convert(object value, Type t) {
			if (value == null || t.IsInstanceOfType(value)) return value;
			if (t.IsEnum) return Enum.ToObject(t, value);
			return System.Convert.ChangeType(value, t);
		}
	}
}
