// Stand-in for Unity's physics API (colliders, Rigidbody, joints, Physics queries, LayerMask),
// written for this build: no Unity here. Queries run against the world bounds of enabled colliders
// on active objects; trigger messages come from bounds overlap; there are no dynamics (forces are
// recorded, an instant force changes the velocity, nothing moves).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	/// <summary>
	/// Scene queries and trigger tracking both draw on Physics.Colliders, which walks
	/// Host.SceneObjects and keeps only live colliders on a layer in the mask, dropping triggers
	/// when the query option excludes them. Host.PhysicsStep runs Physics.Step first, then steps
	/// each ITimed component by Time.fixedDeltaTime. The pairs found touching in one step become
	/// the set the next step checks for stay and exit messages. Host.ResetExtra clears that set,
	/// the ignore lists, gravity and queriesHitTriggers.
	/// </summary>
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public class PhysicMaterial : Object {
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}

	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial sharedMaterial { get; set; }
		public PhysicMaterial material { get { return sharedMaterial ?? (sharedMaterial = new PhysicMaterial()); } set { sharedMaterial = value; } }
		public Rigidbody attachedRigidbody {
			get { for (var t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
		}
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }

		internal virtual bool RayHit(Ray ray, out float distance, out Vector3 normal) {
			var b = bounds;
			normal = Vector3.zero;
			if (!b.IntersectRay(ray, out distance) || distance < 0f) return false;
			var local = ray.GetPoint(distance) - b.center;
			int axis = 0; float best = -1f;
			for (int i = 0; i < 3; i++) {
				float e = b.extents[i] > 1e-6f ? Mathf.Abs(local[i]) / b.extents[i] : (Mathf.Abs(ray.direction[i]) > 1e-6f ? 2f : 0f);
				if (e > best) { best = e; axis = i; }
			}
			var n = Vector3.zero; n[axis] = -Mathf.Sign(ray.direction[axis]); normal = n;
			return true;
		}
		internal virtual float SqrDistance(Vector3 p) { return bounds.SqrDistance(p); }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = default(RaycastHit);
			if (!Live || !RayHit(ray, out var d, out var n) || d > maxDistance) return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = this };
			return true;
		}
		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
	}

	public class BoxCollider : Collider {
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { return Geometry.WorldBounds(transform, center, size); } }
	}

	public class SphereCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
		public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius)); } }
		internal override bool RayHit(Ray ray, out float distance, out Vector3 normal) {
			Vector3 c = WorldCenter, oc = ray.origin - c;
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
			distance = 0f; normal = Vector3.zero;
			if (q <= 0f || disc < 0f) return false;
			distance = -b - Mathf.Sqrt(disc);
			if (distance < 0f) return false;
			normal = (ray.GetPoint(distance) - c).normalized;
			return true;
		}
		internal override float SqrDistance(Vector3 p) { float d = Mathf.Max(0f, Vector3.Distance(p, WorldCenter) - WorldRadius); return d * d; }
	}

	public class CapsuleCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
		/// <summary>
		/// Raycasts and overlaps treat the capsule as this box, so they can hit its corners, unlike
		/// Unity, which tests the rounded shape.
		/// </summary>
		public override Bounds bounds {
			get {
				var size = Vector3.one * (2f * radius);
				size[direction] = Mathf.Max(height, 2f * radius);
				return Geometry.WorldBounds(transform, center, size);
			}
		}
	}

	public class Collider2D : Behaviour {
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); } }
		public virtual bool OverlapPoint(Vector2 point) { return false; }
	}

	public sealed class CircleCollider2D : Collider2D {
		public float radius { get; set; } = 0.5f;
		float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(offset), new Vector3(2f * WorldRadius, 2f * WorldRadius, 0f)); } }
		public override bool OverlapPoint(Vector2 point) {
			Vector3 c = transform.TransformPoint(offset);
			return (new Vector2(c.x, c.y) - point).sqrMagnitude <= WorldRadius * WorldRadius;
		}
	}

	public sealed class Rigidbody : Component {
		internal readonly List<(Vector3 force, ForceMode mode)> forces = new List<(Vector3, ForceMode)>();
		Vector3? _centerOfMass;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool isKinematic { get; set; }
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float maxDepenetrationVelocity { get; set; } = 1e32f;
		/// <summary>
		/// With no value set this gives zero, unlike Unity, which works out the centre of mass from
		/// the attached colliders.
		/// </summary>
		public Vector3 centerOfMass { get { return _centerOfMass ?? Vector3.zero; } set { _centerOfMass = value; } }
		public void ResetCenterOfMass() { _centerOfMass = null; }
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		internal override void ResetEngineState() { typeof(Rigidbody).GetField("forces", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(this, new List<(Vector3, ForceMode)>()); }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		/// <summary>
		/// Impulse and VelocityChange change velocity at once, while Unity applies every mode at
		/// the next physics step; Force and Acceleration never change velocity here.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) {
			forces.Add((force, mode));
			if (isKinematic) return;
			if (mode == ForceMode.Impulse && mass > 0f) velocity += force / mass;
			else if (mode == ForceMode.VelocityChange) velocity += force;
		}
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
		/// <summary>
		/// The position is ignored, so no torque results, unlike Unity, where a force off the
		/// centre of mass also turns the body.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }
		/// <summary>
		/// upwardsModifier is ignored and the distance is measured to worldCenterOfMass, while
		/// Unity adds the upward lift and measures to the body's colliders. Example: radius 10,
		/// distance 4 and force 100 give a force of 60 pointing away from position.
		/// </summary>
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force) {
			var d = worldCenterOfMass - position;
			if (d.magnitude <= radius) AddForce(d.normalized * force * (1f - d.magnitude / Mathf.Max(radius, 1e-6f)), mode);
		}
		/// <summary>
		/// Empty: torque has no effect, unlike Unity, where it changes angularVelocity.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
		/// <summary>
		/// Moves the transform at once, while Unity moves the body during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
		public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
		public void WakeUp() { }
		/// <summary>
		/// Sleep is judged only from zero velocities, while Unity keeps a sleep state with
		/// thresholds; WakeUp does nothing here.
		/// </summary>
		public bool IsSleeping() { return velocity == Vector3.zero && angularVelocity == Vector3.zero; }
		/// <summary>
		/// Empty: mass stays as set, unlike Unity, which recomputes it from the density and the
		/// collider volume.
		/// </summary>
		public void SetDensity(float density) { }
	}

	public class Joint : Component {
		public Rigidbody connectedBody { get; set; }
		public Vector3 anchor { get; set; }
		public Vector3 axis { get; set; } = Vector3.right;
		public bool enablePreprocessing { get; set; } = true;
	}

	public struct SoftJointLimit {
		public float limit { get; set; }
		public float spring { get; set; }
		public float damper { get; set; }
	}

	public sealed class SpringJoint : Joint {
		public float spring { get; set; } = 10f;
		public float damper { get; set; } = 0.2f;
		public float minDistance { get; set; }
		public float maxDistance { get; set; }
		public float tolerance { get; set; } = 0.025f;
	}

	public sealed class CharacterJoint : Joint {
		public Vector3 swingAxis { get; set; } = Vector3.up;
		public SoftJointLimit lowTwistLimit { get; set; } = new SoftJointLimit { limit = -20f };
		public SoftJointLimit highTwistLimit { get; set; } = new SoftJointLimit { limit = 70f };
		public SoftJointLimit swing1Limit { get; set; } = new SoftJointLimit { limit = 40f };
		public SoftJointLimit swing2Limit { get; set; } = new SoftJointLimit { limit = 40f };
		public bool enableProjection { get; set; }
	}

	// No dynamics here: a collision is reported only when a test calls Host.Collide.
	public class Collision {
		public Vector3 relativeVelocity { get; internal set; }
		public Vector3 impulse { get; internal set; }
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
		public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider?.transform; } }
		public GameObject gameObject { get { return collider?.gameObject; } }
	}

	public struct RaycastHit {
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
		public Transform transform { get { var r = rigidbody; return r != null ? r.transform : collider == null ? null : collider.transform; } }
	}

	public struct LayerMask {
		int m_Mask;
		// The project's layers: Unity's built-in ones and one fixed index per name the game uses.
		static readonly string[] names = new string[32];
		static LayerMask() {
			names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
			names[9] = "PlayerSensor"; names[10] = "PickupItem"; names[12] = "IKCharacter"; names[14] = "IgnoreDOFLayer";
			names[15] = "RoadLayer"; names[17] = "UnlockedMoves2"; names[21] = "RagdollLayer"; names[22] = "Ragdoll";
		}
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? names[layer] ?? "" : ""; }
		public static int GetMask(params string[] layerNames) {
			int mask = 0;
			foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}

	public static class Physics {
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static bool queriesHitTriggers { get; set; } = true;
		static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
		static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static IEnumerable<Collider> Colliders(int mask, QueryTriggerInteraction q) {
			bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			foreach (var go in Host.SceneObjects()) {
				if (!go.activeInHierarchy || (mask & (1 << go.layer)) == 0) continue;
				foreach (var c in go.components)
					if (c is Collider col && col.Live && (triggers || !col.isTrigger)) yield return col;
			}
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) {
			var hits = new List<RaycastHit>();
			foreach (var c in Colliders(layerMask, q))
				if (c.RayHit(ray, out var d, out var n) && d <= maxDistance)
					hits.Add(new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = c });
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) {
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask, q);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) {
			var all = RaycastAll(ray, maxDistance, layerMask, q);
			hitInfo = all.Length > 0 ? all[0] : default(RaycastHit);
			return all.Length > 0;
		}
		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) {
			return Raycast(ray, out _, maxDistance, layerMask, q);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) {
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, q);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) {
			return Raycast(new Ray(origin, direction), out _, maxDistance, layerMask, q);
		}
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) { return Raycast(start, end - start, (end - start).magnitude, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) {
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) {
			return Colliders(layerMask, q).Where(c => c.SqrDistance(position) <= radius * radius).ToArray();
		}
		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) { return OverlapSphere(position, radius, layerMask).Length > 0; }

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) {
			var k = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
			if (ignore) ignoredLayers.Add(k); else ignoredLayers.Remove(k);
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignoredLayers.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2))); }
		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) {
			if (ignore) { ignoredPairs.Add((a, b)); ignoredPairs.Add((b, a)); } else { ignoredPairs.Remove((a, b)); ignoredPairs.Remove((b, a)); }
		}

		// Trigger messages, once per fixed step: a pair counts when one collider is a trigger, one
		// of them has a Rigidbody (as in Unity), not both the same one, and their world bounds overlap.
		internal static void Step() {
			var all = Colliders(AllLayers, QueryTriggerInteraction.Collide).Select(c => (c, b: c.bounds, r: c.attachedRigidbody)).ToList();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++) {
					var (a, ba, ra) = all[i];
					var (b, bb, rb) = all[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
					if (!ba.Intersects(bb) || ignoredPairs.Contains((a, b)) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
					now.Add(key);
					Send(touching.Contains(key) ? "OnTriggerStay" : "OnTriggerEnter", key.Item1, key.Item2);
				}
			foreach (var gone in touching.Where(p => !now.Contains(p)).ToList())
				if (gone.Item1.Live && gone.Item2.Live) Send("OnTriggerExit", gone.Item1, gone.Item2);
			touching = now;
		}

		static void Send(string message, Collider a, Collider b) {
			Deliver(message, a, b);
			Deliver(message, b, a);
		}
		static void Deliver(string message, Collider self, Collider other) {
			if (!self.Live || !other.Live) return;
			self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			var r = self.attachedRigidbody;
			if (r != null && r.gameObject != self.gameObject && r.gameObject.activeInHierarchy) r.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}

		internal static void Reset() {
			gravity = new Vector3(0f, -9.81f, 0f); queriesHitTriggers = true;
			ignoredLayers.Clear(); ignoredPairs.Clear(); touching = new HashSet<(Collider, Collider)>();
		}
	}

	public static partial class Host {
		static partial void PhysicsStep() {
			Physics.Step();
			foreach (var go in SceneObjects())
				foreach (var c in go.components.ToArray()) if (c is ITimed t && !c.destroyed) t.Step(Time.fixedDeltaTime);
		}
		// No dynamics here, so a test reports the collision the physics would have found: both
		// objects get OnCollisionEnter with the other's collider.
		public static void Collide(Collider a, Collider b, Vector3 relativeVelocity) {
			a.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = b, relativeVelocity = relativeVelocity }, SendMessageOptions.DontRequireReceiver);
			b.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = a, relativeVelocity = relativeVelocity }, SendMessageOptions.DontRequireReceiver);
		}
		static partial void ResetExtra() {
			Physics.Reset(); LightmapSettings.Reset(); AudioListener.Reset(); Camera.current = null;
		}
	}

	// Stand-in-only: components that move with time get a step after each fixed update.
	internal interface ITimed { void Step(float dt); }
}
