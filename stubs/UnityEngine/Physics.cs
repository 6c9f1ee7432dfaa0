// Stand-in for the Unity engine's physics: box colliders around their objects, falling rigidbodies,
// raycasts, and collision and trigger messages when colliders start to overlap.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>An axis-aligned box around its object, sized by the object's scale.</summary>
	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		internal Vector3 size = Vector3.one;

		internal Vector3 extents
		{
			// The box follows the object's position and scale but never its rotation, unlike
			// Unity, whose box colliders turn with their objects.
			get { Vector3 s = Vector3.Scale(transform.lossyScale, size) * 0.5f; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); }
		}

		internal bool live { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }

		internal Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) if (t.GetComponent<Rigidbody>()) return t.GetComponent<Rigidbody>(); return null; }
		}
	}

	public class Rigidbody : Component
	{
		public float mass = 1;
		internal bool useGravity = true;
		public Vector3 velocity;
		[NonSerialized] internal Vector3 force;

		public Vector3 position { get { return transform.position; } }
		public void AddForce(Vector3 f) { force = force + f; }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 away = transform.position - explosionPosition;
			float falloff = explosionRadius > 0 ? Mathf.Clamp01(1 - away.magnitude / explosionRadius) : 1;
			AddForce(away.normalized * explosionForce * falloff);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider ? collider.attachedRigidbody : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public static class Physics
	{
		static Vector3 gravity = new Vector3(0, -9.81f, 0);
		/// <summary>
		/// Every solid contact bounces with this fixed restitution and no friction, whereas Unity
		/// takes both from the colliders' physic materials, which by default do not bounce.
		/// </summary>
		const float Skin = 0.01f, Bounce = 0.5f;
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		internal static void Reset() { touching.Clear(); }

		static IEnumerable<Collider> Live() { return Host.objects.ToArray().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.live); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = distance;
			bool found = false;
			foreach (Collider c in Live())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float d;
				if (!RayBox(ray, c.transform.position, c.extents, out d) || d > best) continue;
				best = d;
				found = true;
				hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
			}
			return found;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, ~(1 << 2)); }

		static bool RayBox(Ray r, Vector3 c, Vector3 e, out float enter)
		{
			// Starting tmin at 0 makes a ray whose origin is inside a box hit it at distance 0,
			// unlike Unity, where a raycast never detects a collider it starts inside.
			float tmin = 0, tmax = float.MaxValue;
			float[] o = { r.origin.x - c.x, r.origin.y - c.y, r.origin.z - c.z }, d = { r.direction.x, r.direction.y, r.direction.z }, h = { e.x, e.y, e.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (Math.Abs(o[i]) > h[i]) { enter = 0; return false; }
					continue;
				}
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			enter = tmin;
			return tmin <= tmax;
		}

		/// <summary>One fixed step: move the rigidbodies, then tell of the colliders that start to overlap.</summary>
		internal static void Step(float dt)
		{
			List<Collider> all = Live().ToList();
			foreach (Rigidbody rb in all.Select(c => c.attachedRigidbody).Where(r => r).Distinct())
			{
				rb.velocity = rb.velocity + (rb.useGravity ? gravity * dt : Vector3.zero) + rb.force / rb.mass * dt;
				rb.force = Vector3.zero;
				rb.transform.position = rb.transform.position + rb.velocity * dt;
			}
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((!ra && !rb) || ra == rb || !a.live || !b.live) continue;
					Vector3 delta = b.transform.position - a.transform.position, ea = a.extents, eb = b.extents;
					Vector3 pen = new Vector3(ea.x + eb.x - Math.Abs(delta.x), ea.y + eb.y - Math.Abs(delta.y), ea.z + eb.z - Math.Abs(delta.z));
					if (pen.x < -Skin || pen.y < -Skin || pen.z < -Skin) continue;
					Tuple<Collider, Collider> pair = Tuple.Create(a, b);
					now.Add(pair);
					bool trigger = a.isTrigger || b.isTrigger;
					// normal from a toward b along the axis of least overlap
					Vector3 n = pen.x <= pen.y && pen.x <= pen.z ? new Vector3(Math.Sign(delta.x) == 0 ? 1 : Math.Sign(delta.x), 0, 0)
						: pen.y <= pen.z ? new Vector3(0, Math.Sign(delta.y) == 0 ? 1 : Math.Sign(delta.y), 0) : new Vector3(0, 0, Math.Sign(delta.z) == 0 ? 1 : Math.Sign(delta.z));
					float depth = Math.Max(0, Math.Min(pen.x, Math.Min(pen.y, pen.z)));
					Vector3 va = ra ? ra.velocity : Vector3.zero, vb = rb ? rb.velocity : Vector3.zero;
					if (!trigger) Separate(ra, rb, n, depth);
					// Only enter messages are sent; this stub never sends the stay or exit
					// messages that Unity sends while colliders keep touching and when they part.
					if (touching.Contains(pair)) continue;
					if (trigger)
					{
						Host.Send(a.gameObject, "OnTriggerEnter", b);
						Host.Send(b.gameObject, "OnTriggerEnter", a);
					}
					else
					{
						Vector3 point = a.transform.position + Vector3.Scale(n, ea);
						Host.Send(a.gameObject, "OnCollisionEnter", new Collision { collider = b, relativeVelocity = va - vb, contacts = new[] { new ContactPoint { point = point, normal = -n } } });
						Host.Send(b.gameObject, "OnCollisionEnter", new Collision { collider = a, relativeVelocity = vb - va, contacts = new[] { new ContactPoint { point = point, normal = n } } });
					}
				}
			}
			touching = now;
		}

		// pushes the moving bodies apart and bounces them off each other
		static void Separate(Rigidbody ra, Rigidbody rb, Vector3 n, float depth)
		{
			float share = ra && rb ? 0.5f : 1f;
			if (ra) ra.transform.position = ra.transform.position - n * depth * share;
			if (rb) rb.transform.position = rb.transform.position + n * depth * share;
			Vector3 va = ra ? ra.velocity : Vector3.zero, vb = rb ? rb.velocity : Vector3.zero;
			float closing = Vector3.Dot(va - vb, n);
			if (closing <= 0) return;
			Vector3 impulse = n * closing * (1 + Bounce) * share;
			if (ra) ra.velocity = ra.velocity - impulse;
			if (rb) rb.velocity = rb.velocity + impulse;
		}
	}
}
