// Stand-in for Unity's physics: Rigidbody, the colliders, PhysicMaterial, Collision, ContactPoint,
// RaycastHit and the static Physics class. Plain, not a physics engine: each fixed step bodies
// integrate velocity (and gravity); contacts are overlaps of the colliders' world bounds (a mesh
// collider only where its triangles reach); a solid contact pushes the moving body out along the
// axis of least penetration in XY and removes its velocity into the other (or turns it back, by the
// materials' bounciness). Queries answer from the bounds, and rays test a mesh collider's triangles.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		// The acceleration that AddForce asked for, applied in the next step.
		[NonSerialized] private Vector3 m_acceleration;

		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddForce(Vector3 force) { m_acceleration += force / (mass > 0f ? mass : 1f); }

		internal bool Frozen(int axis) { return ((int)constraints & (2 << axis)) != 0; }
		internal bool CanMove(int axis) { return !isKinematic && !Frozen(axis); }

		internal void Integrate(float dt)
		{
			if (!isKinematic)
			{
				Vector3 v = velocity + m_acceleration * dt;
				if (useGravity)
					v += Physics.gravity * dt;
				if (Frozen(0)) v.x = 0f;
				if (Frozen(1)) v.y = 0f;
				if (Frozen(2)) v.z = 0f;
				velocity = v;
				if (v != Vector3.zero)
					transform.position += v * dt;
			}
			m_acceleration = Vector3.zero;
		}
	}

	// Bounciness (0..1) is what the contacts use: a solid contact bounces by the average of both sides'.
	public class PhysicMaterial : Object
	{
		public PhysicMaterial(string name) { this.name = name; }

		public float bounciness { get; set; }
	}

	// A collider without a shape of its own is the box of its transform (position, lossyScale).
	public class Collider : Component
	{
		private static int s_nextId;
		internal readonly int m_id = ++s_nextId;

		public Collider() { Physics.s_all.Add(this); }
		private bool m_enabled = true;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get; set; }
		public Bounds bounds { get { return WorldBounds(); } }

		// The Rigidbody on this object or the nearest parent.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_parent)
				{
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null)
						return rb;
				}
				return null;
			}
		}

		internal virtual Bounds WorldBounds()
		{
			Vector3 s = transform.lossyScale;
			return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
		}

		// The part of the collider that overlaps box (its bounds for solid shapes); false when nothing does.
		internal virtual bool Touch(Bounds box, out Bounds region)
		{
			region = WorldBounds();
			return Physics.Overlap(region, box);
		}

		// The nearest entry of the ray within maxDistance; a ray starting inside does not hit (as in Unity).
		internal virtual bool RayHit(Ray ray, float maxDistance, out float distance)
		{
			Bounds b = WorldBounds();
			return b.IntersectRay(ray, out distance) && distance <= maxDistance && !b.Contains(ray.origin);
		}

		// Sweeps a sphere along the ray: the nearest distance where it touches, and the touched point.
		internal virtual bool SphereHit(Ray ray, float radius, float maxDistance, out float distance, out Vector3 point)
		{
			Bounds b = WorldBounds();
			Bounds grown = b;
			grown.Expand(radius * 2f);
			point = Vector3.zero;
			if (!grown.IntersectRay(ray, out distance) || distance > maxDistance)
				return false;
			point = b.ClosestPoint(ray.GetPoint(distance));
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;

		internal override Bounds WorldBounds()
		{
			Vector3 s = transform.lossyScale;
			float r = 2f * radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			return new Bounds(transform.position, new Vector3(r, r, r));
		}
	}

	// Contacts and rays use the mesh's triangles in world space (both faces). A convex collider is a
	// solid hull in Unity; made from a flat mesh (the game's water) it is here the mesh's prism through
	// the play plane, unbounded along z: contacts and queries meet it at any depth.
	public class MeshCollider : Collider
	{
		[NonSerialized] private Vector3[] m_world;
		[NonSerialized] private int[] m_triangles;
		[NonSerialized] private Bounds m_worldBounds;
		[NonSerialized] private bool m_prism;
		[NonSerialized] private (Mesh, int, Vector3, Vector3, Quaternion, bool) m_key;

		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }

		// World vertices, triangles and bounds, recomputed when the mesh or the transform changed.
		private bool Refresh()
		{
			Mesh mesh = sharedMesh;
			Transform t = transform;
			if (mesh == null)
			{
				m_worldBounds = new Bounds(t.position, Vector3.zero);
				return false;
			}
			var key = (mesh, mesh.m_version, t.position, t.lossyScale, t.rotation, convex);
			if (m_world != null && key.Equals(m_key))
				return true;
			m_key = key;
			m_world = new Vector3[mesh.m_vertices.Length];
			m_triangles = Array.Exists(mesh.m_triangles, i => i < 0 || i >= m_world.Length) ? new int[0] : mesh.m_triangles;
			for (int i = 0; i < m_world.Length; i++)
			{
				m_world[i] = t.TransformPoint(mesh.m_vertices[i]);
				if (i == 0) m_worldBounds = new Bounds(m_world[0], Vector3.zero);
				else m_worldBounds.Encapsulate(m_world[i]);
			}
			if (m_world.Length == 0)
				m_worldBounds = new Bounds(t.position, Vector3.zero);
			m_prism = convex && m_world.Length > 0 && m_worldBounds.size.z < 0.01f;
			if (m_prism)
				m_worldBounds.SetMinMax(new Vector3(m_worldBounds.min.x, m_worldBounds.min.y, -1e6f), new Vector3(m_worldBounds.max.x, m_worldBounds.max.y, 1e6f));
			return true;
		}

		internal override Bounds WorldBounds()
		{
			Refresh();
			return m_worldBounds;
		}

		// The bounds of the triangles that reach into box (in XY), with the mesh's depth.
		internal override bool Touch(Bounds box, out Bounds region)
		{
			region = new Bounds();
			if (!Refresh() || !Physics.Overlap(m_worldBounds, box))
				return false;
			bool any = false;
			Vector3 mn = box.min - Vector3.one * Physics.Skin, mx = box.max + Vector3.one * Physics.Skin;
			for (int i = 0; i + 2 < m_triangles.Length; i += 3)
			{
				Vector3 a = m_world[m_triangles[i]], b = m_world[m_triangles[i + 1]], c = m_world[m_triangles[i + 2]];
				if (!TriangleOverlapsRect(a, b, c, mn, mx))
					continue;
				if (!any) region = new Bounds(a, Vector3.zero);
				region.Encapsulate(a);
				region.Encapsulate(b);
				region.Encapsulate(c);
				any = true;
			}
			if (any)
				region.SetMinMax(new Vector3(region.min.x, region.min.y, m_worldBounds.min.z), new Vector3(region.max.x, region.max.y, m_worldBounds.max.z));
			return any;
		}

		// Separating axes in XY: the rectangle's axes and the triangle's edge normals.
		private static bool TriangleOverlapsRect(Vector3 a, Vector3 b, Vector3 c, Vector3 mn, Vector3 mx)
		{
			if (Math.Max(a.x, Math.Max(b.x, c.x)) < mn.x || Math.Min(a.x, Math.Min(b.x, c.x)) > mx.x
				|| Math.Max(a.y, Math.Max(b.y, c.y)) < mn.y || Math.Min(a.y, Math.Min(b.y, c.y)) > mx.y)
				return false;
			float cx = (mn.x + mx.x) * 0.5f, cy = (mn.y + mx.y) * 0.5f, hx = (mx.x - mn.x) * 0.5f, hy = (mx.y - mn.y) * 0.5f;
			Vector3[] v = { a, b, c };
			for (int i = 0; i < 3; i++)
			{
				Vector3 p = v[i], q = v[(i + 1) % 3];
				float nx = q.y - p.y, ny = p.x - q.x;
				float t0 = nx * a.x + ny * a.y, t1 = nx * b.x + ny * b.y, t2 = nx * c.x + ny * c.y;
				float r = hx * Math.Abs(nx) + hy * Math.Abs(ny), m = nx * cx + ny * cy;
				if (Math.Max(t0, Math.Max(t1, t2)) < m - r || Math.Min(t0, Math.Min(t1, t2)) > m + r)
					return false;
			}
			return true;
		}

		internal override bool RayHit(Ray ray, float maxDistance, out float distance)
		{
			distance = float.PositiveInfinity;
			if (!Refresh() || !m_worldBounds.IntersectRay(ray))
				return false;
			if (m_prism)
				return PrismHit(ray, maxDistance, out distance);
			Vector3 o = ray.origin, d = ray.direction;
			for (int i = 0; i + 2 < m_triangles.Length; i += 3)
			{
				Vector3 a = m_world[m_triangles[i]], e1 = m_world[m_triangles[i + 1]] - a, e2 = m_world[m_triangles[i + 2]] - a;
				Vector3 p = Vector3.Cross(d, e2), s = o - a, q = Vector3.Cross(s, e1);
				float det = Vector3.Dot(e1, p);
				if (det == 0f)
					continue;
				float u = Vector3.Dot(s, p) / det, v = Vector3.Dot(d, q) / det, t = Vector3.Dot(e2, q) / det;
				if (u < 0f || v < 0f || u + v > 1f || t < 0f || t > maxDistance || t >= distance)
					continue;
				distance = t;
			}
			return distance <= maxDistance;
		}

		// Where the ray's path in XY first enters a triangle (at once when it starts inside one).
		private bool PrismHit(Ray ray, float maxDistance, out float distance)
		{
			distance = float.PositiveInfinity;
			Vector3 o = ray.origin, d = ray.direction;
			for (int i = 0; i + 2 < m_triangles.Length; i += 3)
			{
				Vector3[] v = { m_world[m_triangles[i]], m_world[m_triangles[i + 1]], m_world[m_triangles[i + 2]] };
				float s0 = Side(v[0], v[1], o), s1 = Side(v[1], v[2], o), s2 = Side(v[2], v[0], o);
				if ((s0 >= 0f && s1 >= 0f && s2 >= 0f) || (s0 <= 0f && s1 <= 0f && s2 <= 0f))
				{
					distance = 0f;
					break;
				}
				for (int k = 0; k < 3; k++)
				{
					Vector3 p = v[k], e = v[(k + 1) % 3] - p;
					float den = d.x * e.y - d.y * e.x;
					if (den == 0f)
						continue;
					float t = ((p.x - o.x) * e.y - (p.y - o.y) * e.x) / den, u = ((p.x - o.x) * d.y - (p.y - o.y) * d.x) / den;
					if (t >= 0f && u >= 0f && u <= 1f && t < distance)
						distance = t;
				}
			}
			return distance <= maxDistance;
		}

		private static float Side(Vector3 a, Vector3 b, Vector3 p) { return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x); }
	}

	public struct ContactPoint
	{
		internal Vector3 m_point, m_normal;

		public Vector3 point { get { return m_point; } }
		// Points from the other collider toward this one.
		public Vector3 normal { get { return m_normal; } }
	}

	// What one side of a contact is told about the other.
	public class Collision
	{
		internal Collider m_collider;
		internal Rigidbody m_rigidbody;
		internal Vector3 m_relativeVelocity;
		internal ContactPoint[] m_contacts;

		public Collider collider { get { return m_collider; } }
		public GameObject gameObject { get { return m_rigidbody != null ? m_rigidbody.gameObject : m_collider.gameObject; } }
		// This body's velocity minus the other's, at the moment of contact.
		public Vector3 relativeVelocity { get { return m_relativeVelocity; } }
		public ContactPoint[] contacts { get { return m_contacts; } }
	}

	public struct RaycastHit
	{
		internal Vector3 m_point;
		internal float m_distance;
		internal Collider m_collider;

		public Vector3 point { get { return m_point; } }
		public float distance { get { return m_distance; } }
		public Collider collider { get { return m_collider; } }
		// The rigidbody's transform when the collider belongs to one, else the collider's.
		public Transform transform
		{
			get
			{
				Rigidbody rb = m_collider != null ? m_collider.attachedRigidbody : null;
				return rb != null ? rb.transform : m_collider != null ? m_collider.transform : null;
			}
		}
	}

	public static class Physics
	{
		// Colliders on this layer are not found by the queries.
		private const int IgnoreRaycastLayer = 2;
		// Bounds this close count as touching, so a resting body keeps its contact.
		internal const float Skin = 0.001f;

		private sealed class Contact
		{
			public Collider a, b;
			public Rigidbody bodyA, bodyB;
			public bool trigger;
			public int step;
		}

		private static readonly HashSet<long> s_ignoredPairs = new HashSet<long>();
		private static readonly bool[,] s_ignoredLayers = new bool[32, 32];
		private static readonly Dictionary<long, Contact> s_contacts = new Dictionary<long, Contact>();
		private static int s_step;

		public static Vector3 gravity { get; set; }

		static Physics()
		{
			Engine.AddResetHook(Reset);
			Reset();
		}

		private static void Reset()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
			s_ignoredPairs.Clear();
			s_contacts.Clear();
			s_all.Clear();
			Array.Clear(s_ignoredLayers, 0, s_ignoredLayers.Length);
			// The project's collision matrix: warping ships (9) fly through land (8), not border stone (10).
			IgnoreLayerCollision(8, 9, true);
		}

		private static long Key(Collider a, Collider b)
		{
			int lo = Math.Min(a.m_id, b.m_id), hi = Math.Max(a.m_id, b.m_id);
			return ((long)lo << 32) | (uint)hi;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
			if (collider1 != null && collider2 != null)
				s_ignoredPairs.Add(Key(collider1, collider2));
		}
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			s_ignoredLayers[layer1, layer2] = s_ignoredLayers[layer2, layer1] = ignore;
		}

		internal static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x <= bmax.x + Skin && bmin.x <= amax.x + Skin && amin.y <= bmax.y + Skin && bmin.y <= amax.y + Skin
				&& amin.z <= bmax.z + Skin && bmin.z <= amax.z + Skin;
		}

		// Every collider made, in creation order: the queries run often, so they walk these rather than the scene.
		internal static readonly List<Collider> s_all = new List<Collider>();

		// Enabled colliders on active objects.
		private static List<Collider> LiveColliders()
		{
			s_all.RemoveAll(c => c.m_destroyed);
			List<Collider> list = new List<Collider>();
			foreach (Collider c in s_all)
				if (c.enabled && !c.m_gameObject.m_prefab && !c.m_gameObject.m_destroyed && c.m_gameObject.activeInHierarchy)
					list.Add(c);
			return list;
		}

		// ---- the fixed step ----

		internal static void Simulate(float dt)
		{
			s_step++;
			foreach (Rigidbody rb in (Rigidbody[])Engine.FindObjects(typeof(Rigidbody), false))
				rb.Integrate(dt);

			List<Collider> cols = LiveColliders();
			int n = cols.Count;
			Bounds[] bounds = new Bounds[n];
			Rigidbody[] bodies = new Rigidbody[n];
			for (int i = 0; i < n; i++)
			{
				bounds[i] = cols[i].WorldBounds();
				bodies[i] = cols[i].attachedRigidbody;
			}

			List<Action> messages = new List<Action>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					Rigidbody ba = bodies[i], bb = bodies[j];
					if (ba == null && bb == null || ba != null && ReferenceEquals(ba, bb))
						continue;
					Collider a = cols[i], b = cols[j];
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && (ba == null || ba.isKinematic) && (bb == null || bb.isKinematic))
						continue;
					if (!Overlap(bounds[i], bounds[j]) || s_ignoredLayers[a.gameObject.layer & 31, b.gameObject.layer & 31])
						continue;
					long key = Key(a, b);
					if (s_ignoredPairs.Contains(key))
						continue;
					Bounds ra, rb;
					if (!a.Touch(bounds[j], out ra) || !b.Touch(ra, out rb))
						continue;
					Contact c;
					bool entered = !s_contacts.TryGetValue(key, out c) || c.trigger != trigger;
					if (entered)
						s_contacts[key] = c = new Contact { a = a, b = b, trigger = trigger };
					c.bodyA = ba;
					c.bodyB = bb;
					c.step = s_step;
					string stage = entered ? "Enter" : "Stay";
					if (trigger)
					{
						messages.Add(() => Deliver(a, ba, "OnTrigger" + stage, b));
						messages.Add(() => Deliver(b, bb, "OnTrigger" + stage, a));
						continue;
					}
					Collision ca, cb;
					Resolve(a, ba, ra, b, bb, rb, out ca, out cb);
					messages.Add(() => Deliver(a, ba, "OnCollision" + stage, ca));
					messages.Add(() => Deliver(b, bb, "OnCollision" + stage, cb));
				}

			foreach (Contact c in new List<Contact>(s_contacts.Values))
			{
				if (c.step == s_step)
					continue;
				s_contacts.Remove(Key(c.a, c.b));
				// No exit message when one side is gone.
				if (c.a.m_destroyed || c.b.m_destroyed)
					continue;
				string exit = c.trigger ? "OnTriggerExit" : "OnCollisionExit";
				Deliver(c.a, c.bodyA, exit, c.trigger ? (object)c.b : MakeCollision(c.bodyA, c.b, c.bodyB, new ContactPoint[0]));
				Deliver(c.b, c.bodyB, exit, c.trigger ? (object)c.a : MakeCollision(c.bodyB, c.a, c.bodyA, new ContactPoint[0]));
			}
			foreach (Action m in messages)
				m();
		}

		private static Collision MakeCollision(Rigidbody self, Collider other, Rigidbody otherBody, ContactPoint[] contacts)
		{
			Vector3 v = self != null ? self.velocity : Vector3.zero, vo = otherBody != null ? otherBody.velocity : Vector3.zero;
			return new Collision { m_collider = other, m_rigidbody = otherBody, m_relativeVelocity = v - vo, m_contacts = contacts };
		}

		// Builds both sides' Collision (before the bodies are changed), then pushes the movable ones apart.
		private static void Resolve(Collider a, Rigidbody ba, Bounds ra, Collider b, Rigidbody bb, Bounds rb, out Collision ca, out Collision cb)
		{
			Vector3 min = Vector3.Max(ra.min, rb.min), max = Vector3.Min(ra.max, rb.max);
			float px = max.x - min.x, py = max.y - min.y;
			int axis = px < py ? 0 : 1;
			float depth = Math.Max(axis == 0 ? px : py, 0f);
			float side = axis == 0 ? ra.center.x - rb.center.x : ra.center.y - rb.center.y;
			Vector3 normal = axis == 0 ? new Vector3(side < 0f ? -1f : 1f, 0f, 0f) : new Vector3(0f, side < 0f ? -1f : 1f, 0f);
			Vector3 point = (min + max) * 0.5f;
			ca = MakeCollision(ba, b, bb, new[] { new ContactPoint { m_point = point, m_normal = normal } });
			cb = MakeCollision(bb, a, ba, new[] { new ContactPoint { m_point = point, m_normal = -normal } });

			bool moveA = ba != null && ba.CanMove(axis), moveB = bb != null && bb.CanMove(axis);
			float share = moveA && moveB ? 0.5f : 1f;
			float bounce = ((a.material != null ? a.material.bounciness : 0f) + (b.material != null ? b.material.bounciness : 0f)) * 0.5f;
			if (moveA) Push(ba, normal, depth * share, bounce);
			if (moveB) Push(bb, -normal, depth * share, bounce);
		}

		private static void Push(Rigidbody body, Vector3 normal, float distance, float bounce)
		{
			if (distance > 0f)
				body.transform.position += normal * distance;
			Vector3 v = body.velocity;
			float into = Vector3.Dot(v, normal);
			if (into < 0f)
				body.velocity = v - normal * into * (1f + bounce);
		}

		// To the collider's object, and to its rigidbody's object when that is another one.
		private static void Deliver(Collider self, Rigidbody body, string message, object arg)
		{
			if (self.m_destroyed)
				return;
			GameObject go = self.gameObject;
			if (!go.m_destroyed && go.activeInHierarchy)
				Engine.Send(go, message, arg, true);
			if (body != null && !body.m_destroyed && body.gameObject != go && body.gameObject.activeInHierarchy)
				Engine.Send(body.gameObject, message, arg, true);
		}

		// ---- queries ----

		private static RaycastHit[] Cast(Ray ray, float radius, float maxDistance, bool nearestOnly)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in LiveColliders())
			{
				if ((c.gameObject.layer & 31) == IgnoreRaycastLayer)
					continue;
				float distance;
				Vector3 point;
				if (radius > 0f)
				{
					if (!c.SphereHit(ray, radius, maxDistance, out distance, out point))
						continue;
				}
				else
				{
					if (!c.RayHit(ray, maxDistance, out distance))
						continue;
					point = ray.GetPoint(distance);
				}
				hits.Add(new RaycastHit { m_point = point, m_distance = distance, m_collider = c });
			}
			hits.Sort((x, y) => x.m_distance.CompareTo(y.m_distance));
			if (nearestOnly && hits.Count > 1)
				hits.RemoveRange(1, hits.Count - 1);
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			RaycastHit[] hits = Cast(ray, 0f, float.PositiveInfinity, true);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray) { return Cast(ray, 0f, float.PositiveInfinity, false); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
		{
			return Cast(new Ray(origin, direction), 0f, maxDistance, false);
		}

		// Colliders the sphere already touches at the start are hit at distance 0.
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction)
		{
			return SphereCastAll(origin, radius, direction, float.PositiveInfinity);
		}
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance)
		{
			return Cast(new Ray(origin, direction), Math.Max(radius, 1e-6f), maxDistance, false);
		}

		// Every collider (triggers too) whose bounds come within radius of position.
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in LiveColliders())
				if ((c.gameObject.layer & 31) != IgnoreRaycastLayer && c.WorldBounds().SqrDistance(position) <= radius * radius)
					found.Add(c);
			return found.ToArray();
		}
	}
}
