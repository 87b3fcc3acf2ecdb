// Stand-in for Unity's physics (Rigidbody, colliders, wheels, joints, queries, layers), written for
// this project: no Unity code. No contacts are simulated: each fixed step moves the bodies by their
// velocity, and the queries test the scene's colliders as boxes, spheres and capsules.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
	[Flags]
	public enum RigidbodyConstraints {
		None = 0,
		FreezeRotationZ = 64
	}
	public enum ConfigurableJointMotion { Locked, Free }

	public struct LayerMask {
		int mask;
		public static implicit operator int(LayerMask m) => m.mask;
		public static implicit operator LayerMask(int v) => new LayerMask { mask = v };

		static readonly Dictionary<string, int> names = new Dictionary<string, int>();
		static LayerMask() => Reset();
		internal static void Reset() {
			names.Clear();
			names["Default"] = 0; names["TransparentFX"] = 1; names["Ignore Raycast"] = 2; names["Water"] = 4; names["UI"] = 5;
		}
		/// <summary>The layer of that name; a name not seen before takes the next free layer from 8.</summary>
		public static int NameToLayer(string layerName) {
			if (string.IsNullOrEmpty(layerName)) return -1;
			if (names.TryGetValue(layerName, out int layer)) return layer;
			for (layer = 8; layer < 32 && names.ContainsValue(layer); layer++) { }
			return layer < 32 ? names[layerName] = layer : -1;
		}
	}

	public struct RaycastHit {
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
		/// <summary>The hit body's transform, or the collider's when it has no body.</summary>
		public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
	}

	public struct ContactPoint {
		public ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
		public Vector3 point { get; }
		public Vector3 normal { get; }
	}

	/// <summary>What OnCollisionEnter/Stay/Exit receive; the host builds one (give it a contact at least).</summary>
	public class Collision {
		public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts) {
			this.collider = collider; this.relativeVelocity = relativeVelocity;
			this.contacts = contacts ?? new ContactPoint[0];
		}
		public Collider collider { get; }
		public Vector3 relativeVelocity { get; }
		public ContactPoint[] contacts { get; }
	}

	public class Rigidbody : Component {
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		const float maxAngularVelocity = 7f, angularDrag = 0.05f;

		public Rigidbody() { bodies.Add(this); }
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		bool kinematic;
		/// <summary>A body made kinematic loses its velocities, as in Unity.</summary>
		public bool isKinematic {
			get => kinematic;
			set { kinematic = value; if (value) velocity = angularVelocity = Vector3.zero; }
		}
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		/// <summary>Local to the transform (rotated, not scaled).</summary>
		public Vector3 centerOfMass { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
		internal Vector3 worldCenterOfMass => transform.position + transform.rotation * centerOfMass;
		internal Vector3 PointVelocity(Vector3 p) => velocity + Vector3.Cross(angularVelocity, p - worldCenterOfMass);

		/// <summary>The change of velocity a force (or torque, with mass as the inertia) gives in one fixed step.</summary>
		static Vector3 Change(Vector3 f, ForceMode mode, float m) {
			switch (mode) {
				case ForceMode.Force: return f / m * Time.fixedDeltaTime;
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / m;
				default: return f;
			}
		}
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
			if (!isKinematic) velocity += Change(force, mode, mass);
		}
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
			if (!isKinematic) angularVelocity += Change(torque, mode, mass);
		}
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) {
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}
		/// <summary>Pushes away from the explosion (lowered by upwardsModifier), fading to nothing at the radius.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force) {
			Vector3 c = worldCenterOfMass;
			float dist = Vector3.Distance(c, explosionPosition);
			if (explosionRadius > 0 && dist > explosionRadius) return;
			Vector3 dir = (c - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
			if (dir.sqrMagnitude == 0) dir = Vector3.up;
			AddForce(dir * (explosionForce * (explosionRadius > 0 ? 1f - dist / explosionRadius : 1f)), mode);
		}

		/// <summary>One fixed step for every non-kinematic body on an active object.</summary>
		internal static void StepAll(float dt) {
			bodies.RemoveAll(b => b.destroyed);
			foreach (Rigidbody b in bodies.ToArray())
				if (!b.destroyed && b.go != null && b.go.activeInHierarchy && !b.isKinematic) b.Step(dt);
		}
		void Step(float dt) {
			Joint[] joints = GetComponents<Joint>();
			foreach (Joint j in joints) j.Prepare();
			if (useGravity) velocity += Physics.gravity * dt;
			foreach (WheelCollider w in GetComponentsInChildren<WheelCollider>())
				if (w.attachedRigidbody == this) w.Drive(this, dt);
			velocity *= Mathf.Clamp01(1f - drag * dt);
			Vector3 av = angularVelocity * Mathf.Clamp01(1f - angularDrag * dt);
			if (av.magnitude > maxAngularVelocity) av = av.normalized * maxAngularVelocity;
			Vector3 v = velocity;
			for (int i = 0; i < 3; i++) {
				if ((constraints & (RigidbodyConstraints)(2 << i)) != 0) v[i] = 0;
				if ((constraints & (RigidbodyConstraints)(16 << i)) != 0) av[i] = 0;
			}
			velocity = v; angularVelocity = av;
			// Turns about the centre of mass, which moves by the velocity.
			Transform t = transform;
			Vector3 target = worldCenterOfMass + v * dt;
			float w2 = av.magnitude;
			if (w2 > 0) t.rotation = Quaternion.AngleAxis(w2 * dt * Mathf.Rad2Deg, av / w2) * t.rotation;
			t.position += target - worldCenterOfMass;
			foreach (Joint j in joints) j.Hold(this);
		}
	}

	public class Rigidbody2D : Component { }

	/// <summary>A collider's world shape: a box (centre a, rotation, half extents) or a capsule
	/// (segment a-b swept by radius; a sphere when a == b).</summary>
	internal struct Shape {
		internal bool box;
		internal Vector3 a, b, half;
		internal Quaternion rot;
		internal float radius;

		internal static Shape Box(Vector3 center, Quaternion rot, Vector3 half) => new Shape { box = true, a = center, b = center, rot = rot, half = half };
		internal static Shape Capsule(Vector3 a, Vector3 b, float radius) => new Shape { a = a, b = b, radius = radius, rot = Quaternion.identity };

		static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p) {
			Vector3 ab = b - a;
			float len = ab.sqrMagnitude;
			return len < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
		}
		internal Vector3 ClosestPoint(Vector3 p) {
			if (box) {
				Vector3 l = Quaternion.Inverse(rot) * (p - a);
				for (int i = 0; i < 3; i++) l[i] = Mathf.Clamp(l[i], -half[i], half[i]);
				return a + rot * l;
			}
			Vector3 s = OnSegment(a, b, p), d = p - s;
			return d.magnitude <= radius ? p : s + d.normalized * radius;
		}
		internal float Distance(Vector3 p) => (p - ClosestPoint(p)).magnitude;

		/// <summary>Sweeps a sphere of radius r (0: a ray) from o along the unit direction d up to max.
		/// A shape the sphere overlaps at the start is not hit.</summary>
		internal bool Cast(Vector3 o, Vector3 d, float max, float r, out float t, out Vector3 point, out Vector3 normal) {
			t = 0; point = normal = Vector3.zero;
			// Bounding sphere: the sweep can only meet the shape inside it.
			Vector3 bc = box ? a : (a + b) * 0.5f;
			float br = (box ? half.magnitude : (b - a).magnitude * 0.5f + radius) + r;
			Vector3 m = o - bc;
			float bq = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - br * br, disc = bq * bq - c;
			if (disc < 0 || (c > 0 && bq > 0)) return false;
			float sq = (float)Math.Sqrt(disc), start = Math.Max(0f, -bq - sq), end = Math.Min(max, -bq + sq);
			if (!box && (b - a).sqrMagnitude < 1e-12f) { // a sphere: exact
				if (c <= 0 || start > max) return false;
				t = start;
				normal = (o + d * t - a).normalized;
				point = a + normal * radius;
				return true;
			}
			if (box) { // slabs of the box grown by r
				Quaternion inv = Quaternion.Inverse(rot);
				Vector3 lo = inv * (o - a), ld = inv * d;
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity, sign = 0;
				int axis = 0;
				for (int i = 0; i < 3; i++) {
					float h = half[i] + r;
					if (Math.Abs(ld[i]) < 1e-9f) {
						if (lo[i] < -h || lo[i] > h) return false;
						continue;
					}
					float t1 = (-h - lo[i]) / ld[i], t2 = (h - lo[i]) / ld[i], s = -1;
					if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1; }
					if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
					tmax = Math.Min(tmax, t2);
				}
				if (tmin > tmax || tmax < 0 || tmin > max) return false;
				if (r == 0) {
					if (tmin < 0) return false;
					t = tmin;
					point = o + d * t;
					Vector3 n = Vector3.zero;
					n[axis] = sign;
					normal = rot * n;
					return true;
				}
				start = Math.Max(start, tmin);
				end = Math.Min(end, tmax);
			}
			if (Distance(o) <= r) return false;
			// Sphere tracing: steps by the free distance until the swept sphere touches.
			for (int k = 0; k < 20000 && start <= end; k++) {
				Vector3 p = o + d * start;
				float free = Distance(p) - r;
				if (free < 1e-5f) {
					t = start;
					point = ClosestPoint(p);
					normal = (box ? p - point : p - OnSegment(a, b, p)).normalized;
					return true;
				}
				start += free;
			}
			return false;
		}

		/// <summary>Do the two shapes touch or overlap?</summary>
		internal bool Overlaps(Shape o) {
			if (box && o.box) return BoxesOverlap(this, o);
			Shape cap = box ? o : this, other = box ? this : o;
			return SegmentDistance(other, cap.a, cap.b) <= cap.radius;
		}
		/// <summary>The least distance from the shape to the segment p-q (the distance is convex along it).</summary>
		static float SegmentDistance(Shape s, Vector3 p, Vector3 q) {
			float lo = 0, hi = 1;
			for (int i = 0; i < 60 && (q - p).sqrMagnitude > 0; i++) {
				float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
				if (s.Distance(Vector3.LerpUnclamped(p, q, m1)) <= s.Distance(Vector3.LerpUnclamped(p, q, m2))) hi = m2;
				else lo = m1;
			}
			return s.Distance(Vector3.LerpUnclamped(p, q, (lo + hi) / 2));
		}
		/// <summary>Separating axis test of two oriented boxes.</summary>
		static bool BoxesOverlap(Shape p, Shape q) {
			Vector3[] e = { p.rot * Vector3.right, p.rot * Vector3.up, p.rot * Vector3.forward, q.rot * Vector3.right, q.rot * Vector3.up, q.rot * Vector3.forward };
			var axes = new List<Vector3>(e);
			for (int i = 0; i < 3; i++)
				for (int j = 3; j < 6; j++) {
					Vector3 c = Vector3.Cross(e[i], e[j]);
					if (c.sqrMagnitude > 1e-8f) axes.Add(c.normalized);
				}
			Vector3 d = q.a - p.a;
			foreach (Vector3 l in axes) {
				float rp = 0, rq = 0;
				for (int i = 0; i < 3; i++) {
					rp += Math.Abs(Vector3.Dot(e[i], l)) * p.half[i];
					rq += Math.Abs(Vector3.Dot(e[i + 3], l)) * q.half[i];
				}
				if (Math.Abs(Vector3.Dot(d, l)) > rp + rq + 1e-6f) return false;
			}
			return true;
		}
	}

	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		/// <summary>The collider's world shape; false for colliders the queries don't see (wheels).</summary>
		internal virtual bool GetShape(out Shape s) { s = default; return false; }
		internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
	}

	public class BoxCollider : Collider {
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override bool GetShape(out Shape s) {
			s = Shape.Box(transform.TransformPoint(center), transform.rotation, Vector3.Scale(size, Abs(transform.lossyScale)) * 0.5f);
			return true;
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override bool GetShape(out Shape s) {
			Vector3 sc = Abs(transform.lossyScale), c = transform.TransformPoint(center);
			s = Shape.Capsule(c, c, radius * Math.Max(sc.x, Math.Max(sc.y, sc.z)));
			return true;
		}
	}

	public class CapsuleCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		/// <summary>The axis of the height: 0 x, 1 y, 2 z.</summary>
		public int direction { get; set; } = 1;
		internal override bool GetShape(out Shape s) {
			Vector3 sc = Abs(transform.lossyScale), axis = Vector3.zero;
			axis[direction] = 1;
			float r = radius * Math.Max(sc[(direction + 1) % 3], sc[(direction + 2) % 3]);
			float h = Math.Max(0f, height * sc[direction] * 0.5f - r);
			Vector3 c = transform.TransformPoint(center), up = transform.rotation * axis * h;
			s = Shape.Capsule(c - up, c + up, r);
			return true;
		}
	}

	public struct WheelHit {
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider collider { get; internal set; }
		/// <summary>Sideways speed of the wheel over the ground as a share of its speed (speeds under 1 count as 1).</summary>
		public float sidewaysSlip { get; internal set; }
	}

	/// <summary>A ray-suspended wheel: grounded when a ray of radius + suspensionDistance down from it
	/// meets a collider not of its own body. Grounded wheels hold their body up (no downward speed
	/// into the ground), drive it by motorTorque / radius and brake it by brakeTorque / radius.</summary>
	public class WheelCollider : Collider {
		public float motorTorque { get; set; }
		public float brakeTorque { get; set; }
		public float steerAngle { get; set; }
		public float radius { get; set; } = 0.5f;
		public float suspensionDistance { get; set; } = 0.3f;
		internal float spin, spinRate;
		public bool isGrounded => GetGroundHit(out _);
		Quaternion Steered => transform.rotation * Quaternion.Euler(0, steerAngle, 0);

		public bool GetGroundHit(out WheelHit hit) {
			hit = default;
			if (!enabled || destroyed || go == null || !go.activeInHierarchy) return false;
			Rigidbody own = attachedRigidbody;
			List<RaycastHit> hits = Physics.Cast(transform.position, -transform.up, suspensionDistance + radius, 0f, Physics.DefaultRaycastLayers,
				QueryTriggerInteraction.Ignore, c => own != null ? c.attachedRigidbody == own : c.gameObject == gameObject);
			if (hits.Count == 0) return false;
			Vector3 v = own != null ? own.PointVelocity(transform.position) : Vector3.zero;
			hit = new WheelHit { point = hits[0].point, normal = hits[0].normal, collider = hits[0].collider,
				sidewaysSlip = Vector3.Dot(v, Steered * Vector3.right) / Math.Max(1f, v.magnitude) };
			return true;
		}
		/// <summary>The wheel's centre (on the ground, or hanging at full suspension) and its steered, spun rotation.</summary>
		public void GetWorldPose(out Vector3 pos, out Quaternion quat) {
			Vector3 up = transform.up;
			pos = GetGroundHit(out WheelHit hit) ? transform.position - up * (Vector3.Dot(transform.position - hit.point, up) - radius)
				: transform.position - up * suspensionDistance;
			quat = Steered * Quaternion.Euler(spin, 0, 0);
		}
		internal void Drive(Rigidbody body, float dt) {
			if (GetGroundHit(out WheelHit hit)) {
				float into = Vector3.Dot(body.velocity, hit.normal);
				if (into < 0) body.velocity -= hit.normal * into;
				Vector3 fwd = Steered * Vector3.forward;
				body.velocity += fwd * (motorTorque / radius / body.mass * dt);
				float brake = Math.Abs(brakeTorque) / radius / body.mass * dt;
				body.velocity -= fwd * Mathf.Clamp(Vector3.Dot(body.velocity, fwd), -brake, brake);
				spinRate = Vector3.Dot(body.PointVelocity(transform.position), fwd) / radius;
			}
			spin = (spin + spinRate * dt * Mathf.Rad2Deg) % 360f;
		}
	}

	[RequireComponent(typeof(Rigidbody))]
	public class Joint : Component {
		/// <summary>Local to this body.</summary>
		public Vector3 anchor { get; set; }
		/// <summary>In world space (no connected body).</summary>
		public Vector3 connectedAnchor { get; set; }
		public bool autoConfigureConnectedAnchor { get; set; } = true;
		public float breakForce { get; set; } = float.PositiveInfinity;
		public float breakTorque { get; set; } = float.PositiveInfinity;
		internal bool configured;
		internal void Prepare() {
			if (autoConfigureConnectedAnchor && !configured) connectedAnchor = transform.TransformPoint(anchor);
			configured = true;
		}
		internal virtual void Hold(Rigidbody body) { }
	}

	/// <summary>Locked motions along the body's own axes keep the anchor on the connected anchor.</summary>
	public class ConfigurableJoint : Joint {
		public ConfigurableJointMotion xMotion { get; set; } = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion yMotion { get; set; } = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion zMotion { get; set; } = ConfigurableJointMotion.Free;
		internal override void Hold(Rigidbody body) {
			Transform t = transform;
			Vector3 err = connectedAnchor - t.TransformPoint(anchor);
			Vector3[] axes = { t.right, t.up, t.forward };
			ConfigurableJointMotion[] motions = { xMotion, yMotion, zMotion };
			for (int i = 0; i < 3; i++)
				if (motions[i] == ConfigurableJointMotion.Locked) {
					t.position += axes[i] * Vector3.Dot(err, axes[i]);
					body.velocity -= axes[i] * Vector3.Dot(body.velocity, axes[i]);
				}
		}
	}

	public static class Physics {
		internal const int DefaultRaycastLayers = ~(1 << 2), AllLayers = ~0;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		/// <summary>For Host.Reset: default gravity and layer names, no bodies.</summary>
		internal static void Reset() {
			gravity = new Vector3(0f, -9.81f, 0f);
			Rigidbody.bodies.Clear();
			LayerMask.Reset();
		}

		/// <summary>The enabled colliders on active objects in the mask, with their shapes.</summary>
		static List<(Collider collider, Shape shape)> Colliders(int mask, QueryTriggerInteraction q) {
			var list = new List<(Collider, Shape)>();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.activeInHierarchy && (mask & (1 << go.layer)) != 0)
					foreach (Component c in go.components.ToArray())
						if (c is Collider col && !col.destroyed && col.enabled && !(col.isTrigger && q == QueryTriggerInteraction.Ignore) && col.GetShape(out Shape s))
							list.Add((col, s));
			return list;
		}
		/// <summary>Every collider a sphere of that radius (0: a ray) meets along the way, nearest first.</summary>
		internal static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, float radius, int mask, QueryTriggerInteraction q, Func<Collider, bool> skip = null) {
			var hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			if (d.sqrMagnitude == 0 || maxDistance < 0) return hits;
			foreach (var (c, s) in Colliders(mask, q))
				if ((skip == null || !skip(c)) && s.Cast(origin, d, maxDistance, Math.Max(0f, radius), out float t, out Vector3 p, out Vector3 n))
					hits.Add(new RaycastHit { point = p, normal = n, distance = t, collider = c });
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits;
		}
		static Collider[] Overlap(Shape query, int mask, QueryTriggerInteraction q) =>
			Colliders(mask, q).Where(x => x.shape.Overlaps(query)).Select(x => x.collider).ToArray();

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
			QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
			QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
			int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
			List<RaycastHit> hits = Cast(origin, direction, maxDistance, radius, layerMask, queryTriggerInteraction);
			hitInfo = hits.Count > 0 ? hits[0] : default;
			return hits.Count > 0;
		}
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity,
			int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Cast(origin, direction, maxDistance, radius, layerMask, queryTriggerInteraction).ToArray();

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Overlap(Shape.Capsule(position, position, radius), layerMask, queryTriggerInteraction);
		public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Overlap(Shape.Capsule(point0, point1, radius), layerMask, queryTriggerInteraction);
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Overlap(Shape.Box(center, Quaternion.Dot(orientation, orientation) < 1e-6f ? Quaternion.identity : orientation.normalized, Collider.Abs(halfExtents)), layerMask, queryTriggerInteraction);
	}

	public class Collider2D : Component {
		public bool enabled { get; set; } = true;
		/// <summary>World centre, half size and angle (degrees) of the collider's rectangle; false if it has none.</summary>
		internal virtual bool GetRect(out Vector2 center, out Vector2 half, out float angle) { center = half = Vector2.zero; angle = 0; return false; }
	}

	public static class Physics2D {
		/// <summary>The enabled 2D colliders on active objects in the mask that the rotated box overlaps.</summary>
		public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = Physics.AllLayers) {
			var list = new List<Collider2D>();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
					foreach (Component c in go.components.ToArray())
						if (c is Collider2D col && !col.destroyed && col.enabled && col.GetRect(out Vector2 cc, out Vector2 ch, out float ca)
							&& RectsOverlap(point, new Vector2(Math.Abs(size.x), Math.Abs(size.y)) * 0.5f, angle, cc, ch, ca))
							list.Add(col);
			return list.ToArray();
		}
		static Vector2[] Axes(float degrees) {
			float r = degrees * Mathf.Deg2Rad, cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
			return new[] { new Vector2(cos, sin), new Vector2(-sin, cos) };
		}
		static bool RectsOverlap(Vector2 c1, Vector2 h1, float a1, Vector2 c2, Vector2 h2, float a2) {
			Vector2[] e1 = Axes(a1), e2 = Axes(a2);
			Vector2 d = c2 - c1;
			foreach (Vector2 l in e1.Concat(e2)) {
				float r1 = Math.Abs(Vector2.Dot(e1[0], l)) * h1.x + Math.Abs(Vector2.Dot(e1[1], l)) * h1.y;
				float r2 = Math.Abs(Vector2.Dot(e2[0], l)) * h2.x + Math.Abs(Vector2.Dot(e2[1], l)) * h2.y;
				if (Math.Abs(Vector2.Dot(d, l)) > r1 + r2 + 1e-6f) return false;
			}
			return true;
		}
	}
}
