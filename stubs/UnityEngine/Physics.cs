// Part of the engine stand-in (UnityEngine): physics (Physics, Collider, BoxCollider, CapsuleCollider,
// Rigidbody, RaycastHit, Collision, ContactPoint). Colliders are axis-aligned boxes
// (the world bounds of their shape); rigidbodies move by their velocity and are pushed out of solids.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Stands in for Unity physics with box-only queries: Raycast, Linecast and the sphere casts
	/// all go through one slab test against collider bounds, and Rigidbody.SweepTest reuses it by
	/// growing each target box by the body's own half-size. Physics.Step moves each non-kinematic
	/// body by its velocity, pushes it out of overlapping solid boxes along the shallowest axis,
	/// and reports what it still touches to the body's scripts.
	/// </summary>
	public struct RaycastHit
	{
		internal Vector3 m_point, m_normal;
		internal float m_distance;
		internal Collider m_collider;
		public Vector3 point { get { return m_point; } set { m_point = value; } }
		public Vector3 normal { get { return m_normal; } set { m_normal = value; } }
		public float distance { get { return m_distance; } set { m_distance = value; } }
		public Collider collider { get { return m_collider; } }
		// As in Unity: the rigidbody's transform when the collider belongs to one.
		public Transform transform
		{
			get
			{
				if (m_collider == null) return null;
				Rigidbody rb = m_collider.attachedRigidbody;
				return rb != null ? rb.transform : m_collider.transform;
			}
		}
	}

	public struct ContactPoint
	{
		internal Vector3 m_point;
		internal Collider m_other;
		public Vector3 point { get { return m_point; } }
		public Collider otherCollider { get { return m_other; } }
	}

	public class Collision
	{
		internal Collider m_collider;
		internal ContactPoint[] m_contacts;
		public GameObject gameObject { get { return m_collider.gameObject; } }
		public Transform transform { get { Rigidbody rb = m_collider.attachedRigidbody; return rb != null ? rb.transform : m_collider.transform; } }
		public ContactPoint[] contacts { get { return m_contacts; } }
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		internal abstract Bounds LocalBox();
		// The axis-aligned world box around the shape (position, rotation and scale applied).
		[NonSerialized] Bounds m_cachedLocal, m_cachedWorld;
		[NonSerialized] int m_cachedVersion = -1;
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBox();
				Transform t = transform;
				t.Refresh();
				if (t.m_version == m_cachedVersion && local.center == m_cachedLocal.center && local.extents == m_cachedLocal.extents) return m_cachedWorld;
				Matrix4x4 m = t.localToWorldMatrix;
				Vector3 c = m.MultiplyPoint3x4(local.center), e = local.extents;
				m_cachedVersion = t.m_version;
				m_cachedLocal = local;
				return m_cachedWorld = new Bounds(c, 2 * new Vector3(
					Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
					Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
					Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z));
			}
		}
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
		internal bool Live { get { return enabled && !m_destroyed && m_gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBox() { return new Bounds(center, size); }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2;
		public int direction = 1; // 0 x, 1 y, 2 z
		internal override Bounds LocalBox()
		{
			Vector3 size = Vector3.one * (2 * radius);
			size[direction] = Math.Max(height, 2 * radius);
			return new Bounds(center, size);
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		/// <summary>
		/// Off by default here, whereas a Unity rigidbody starts with gravity on, so a body falls
		/// in this stub only if a script sets it.
		/// </summary>
		public bool useGravity;

		// Casts this body's collider boxes along direction against the other solid colliders.
		// The boxes are shrunk by a small skin, so what merely touches them is not hit.
		public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir.sqrMagnitude == 0) return false;
			bool found = false;
			List<Collider> ownList = Physics.BodyColliders(this);
			foreach (Collider own in ownList)
			{
				Bounds a = own.bounds;
				Vector3 half = Vector3.Max(a.extents - Vector3.one * Physics.SweepSkin, Vector3.zero);
				foreach (Collider other in Physics.Candidates(ownList, own.gameObject.layer))
				{
					Bounds b = other.bounds;
					Bounds grown = new Bounds(b.center, b.size + 2 * half);
					if (!Physics.RayBox(a.center, dir, grown, out float t, out Vector3 n)) continue;
					if (t > distance || (found && t >= hitInfo.m_distance)) continue;
					found = true;
					hitInfo.m_distance = t;
					hitInfo.m_normal = n;
					hitInfo.m_collider = other;
					hitInfo.m_point = b.Closest(a.center + dir * t);
				}
			}
			return found;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		internal const float Skin = 0.01f, SweepSkin = 0.02f;
		static readonly bool[,] s_ignore = new bool[32, 32];

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { s_ignore[layer1, layer2] = s_ignore[layer2, layer1] = ignore; }
		internal static void Reset() { Array.Clear(s_ignore, 0, s_ignore.Length); gravity = new Vector3(0, -9.81f, 0); }

		// ---- queries ----
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{ return Raycast(origin, direction, out RaycastHit _, maxDistance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{ return Cast(origin, direction, 0, maxDistance, layerMask, out hitInfo, null); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{ return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{ return Linecast(start, end, out RaycastHit _, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{ return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask); }
		public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{ return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, out RaycastHit _, null); }
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{ List<RaycastHit> all = new List<RaycastHit>(); Cast(origin, direction, radius, maxDistance, layerMask, out RaycastHit _, all); return all.ToArray(); }

		// A ray (or a sphere: the ray against boxes grown by the radius) against every live collider
		// on a layer in the mask. Boxes the ray starts inside are ignored, as Unity does.
		// Nearest hit in hitInfo; with `all`, every hit sorted by distance.
		static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, out RaycastHit hitInfo, List<RaycastHit> all)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir.sqrMagnitude == 0) return false;
			bool found = false;
			foreach (Collider c in Engine.s_colliders)
			{
				if (!c.enabled || (layerMask & (1 << c.m_gameObject.layer)) == 0 || !c.Live) continue;
				Bounds b = c.bounds;
				Bounds test = radius > 0 ? new Bounds(b.center, b.size + Vector3.one * (2 * radius)) : b;
				if (!RayBox(origin, dir, test, out float t, out Vector3 n) || t > maxDistance) continue;
				RaycastHit h = new RaycastHit { m_distance = t, m_normal = n, m_collider = c };
				h.m_point = radius > 0 ? b.Closest(origin + dir * t) : origin + dir * t;
				if (all != null) all.Add(h);
				if (!found || t < hitInfo.m_distance) { hitInfo = h; found = true; }
			}
			if (all != null) all.Sort((x, y) => x.m_distance.CompareTo(y.m_distance));
			return found;
		}

		// Slab test; false when the origin is inside the box (strictly) or the ray misses it.
		internal static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float tHit, out Vector3 normal)
		{
			tHit = 0; normal = Vector3.zero;
			Vector3 min = b.min, max = b.max;
			if (o.x > min.x && o.x < max.x && o.y > min.y && o.y < max.y && o.z > min.z && o.z < max.z) return false;
			float tmin = 0, tmax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			tHit = tmin;
			if (axis >= 0) normal[axis] = d[axis] > 0 ? -1 : 1;
			return true;
		}

		// ---- the fixed step ----
		internal static List<Collider> BodyColliders(Rigidbody rb)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in rb.GetComponentsInChildren<Collider>())
				if (c.Live && !c.isTrigger && c.attachedRigidbody == rb) list.Add(c);
			return list;
		}
		// Solid colliders that can touch a collider of the body on the given layer.
		internal static IEnumerable<Collider> Candidates(List<Collider> own, int layer)
		{
			foreach (Collider c in Engine.s_colliders)
				if (c.enabled && !c.isTrigger && !s_ignore[layer, c.m_gameObject.layer] && c.Live && !own.Contains(c)) yield return c;
		}

		internal static void Step(float dt)
		{
			foreach (Rigidbody rb in Engine.s_bodies.ToArray())
			{
				if (rb.m_destroyed || rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				Transform tr = rb.transform;
				tr.position = tr.position + rb.velocity * dt;

				List<Collider> own = BodyColliders(rb);
				Dictionary<Collider, List<ContactPoint>> touching = new Dictionary<Collider, List<ContactPoint>>();
				List<Collider> order = new List<Collider>();
				foreach (Collider a in own)
				{
					foreach (Collider b in Candidates(own, a.gameObject.layer))
					{
						Bounds bb = b.bounds, ab = a.bounds;
						Vector3 o = Overlap(ab, bb);
						if (o.x > 0 && o.y > 0 && o.z > 0) // push out along the axis of least penetration
						{
							int axis = o.x <= o.z ? 0 : 2;
							if (o.y < o[axis]) axis = 1;
							float sign = ab.center[axis] >= bb.center[axis] ? 1 : -1;
							Vector3 push = Vector3.zero;
							push[axis] = sign * o[axis];
							tr.position = tr.position + push;
							Vector3 v = rb.velocity;
							if (v[axis] * sign < 0) { v[axis] = 0; rb.velocity = v; }
							ab = a.bounds;
							o = Overlap(ab, bb);
						}
						if (o.x > -Skin && o.y > -Skin && o.z > -Skin)
						{
							if (!touching.TryGetValue(b, out List<ContactPoint> list)) { touching[b] = list = new List<ContactPoint>(); order.Add(b); }
							Vector3 p = bb.Closest(ab.center);
							list.Add(new ContactPoint { m_point = p, m_other = b });
						}
					}
				}
				// Only OnCollisionStay is sent, every step the body overlaps or lies within Skin
				// of a collider, and only to scripts on the body's own object; Unity also sends
				// OnCollisionEnter and OnCollisionExit, messages the other object too, and sends
				// trigger messages, whereas triggers are skipped here.
				if (order.Count == 0) continue;
				MonoBehaviour[] scripts = rb.gameObject.GetComponents<MonoBehaviour>();
				foreach (Collider b in order)
				{
					Collision c = new Collision { m_collider = b, m_contacts = touching[b].ToArray() };
					foreach (MonoBehaviour mb in scripts)
					{
						if (mb.m_destroyed || !mb.m_awoken) continue;
						System.Reflection.MethodInfo mi = Engine.Messages.Of(mb.GetType()).collisionStay;
						if (mi != null) Engine.Invoke(mb, mi, new object[] { c });
					}
				}
			}
		}
		static Vector3 Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return new Vector3(Math.Min(amax.x, bmax.x) - Math.Max(amin.x, bmin.x), Math.Min(amax.y, bmax.y) - Math.Max(amin.y, bmin.y), Math.Min(amax.z, bmax.z) - Math.Max(amin.z, bmin.z));
		}
	}
}
