// Stand-in for UnityEngine's physics (Rigidbody, colliders, Physics, Ray, RaycastHit, Collision): plain motion,
// sphere/box overlaps with enter/stay messages, and ray/sphere casts against the same shapes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CollisionDetectionMode { Discrete, ContinuousDynamic }

	public enum RigidbodyConstraints { None }

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public float maxAngularVelocity = 7f;
		public RigidbodyConstraints constraints;
		/// <summary>
		/// This stub ignores the mode and moves bodies in plain steps, so a fast body can pass
		/// through a thin shape, unlike ContinuousDynamic in Unity.
		/// </summary>
		public CollisionDetectionMode collisionDetectionMode;
		public Vector3 angularVelocity;
		internal bool sleeping;
		Vector3 v;

		static Rigidbody()
		{
			StandIn.PhysicsStep = Physics.Step;
		}

		public Vector3 velocity
		{
			get { return v; }
			set { v = value; sleeping = false; }
		}

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		/// <summary>
		/// Bodies sleep only through Sleep() here, while Unity also puts slow bodies to sleep on
		/// its own.
		/// </summary>
		public void Sleep()
		{
			sleeping = true;
		}

		public void WakeUp()
		{
			sleeping = false;
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;

		static Collider()
		{
			StandIn.PhysicsStep = Physics.Step;
		}

		// The body this collider moves with (on its object or a parent).
		internal Rigidbody body
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null)
						return r;
				}
				return null;
			}
		}

		internal Vector3 WorldScale()
		{
			Vector3 s = transform.lossyScale;
			return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal Vector3 Half()
		{
			return Vector3.Scale(size, WorldScale()) * 0.5f;
		}

		// Box-local point/direction of a world one.
		internal Vector3 Local(Vector3 p)
		{
			return Quaternion.Inverse(transform.rotation) * (p - transform.position);
		}

		internal Vector3 Closest(Vector3 p)
		{
			Vector3 l = Local(p), h = Half();
			l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
			return transform.position + transform.rotation * l;
		}

		// For a point inside: the outward normal of the nearest face and how deep the point is.
		internal Vector3 Face(Vector3 p, out float deep)
		{
			Vector3 l = Local(p), h = Half();
			float[] a = { h.x - Math.Abs(l.x), h.y - Math.Abs(l.y), h.z - Math.Abs(l.z) }, s = { l.x, l.y, l.z };
			int i = a[0] < a[1] ? (a[0] < a[2] ? 0 : 2) : (a[1] < a[2] ? 1 : 2);
			deep = a[i];
			float d = s[i] < 0f ? -1f : 1f;
			return transform.rotation * new Vector3(i == 0 ? d : 0f, i == 1 ? d : 0f, i == 2 ? d : 0f);
		}

		// World axis-aligned half extents of the turned box.
		internal Vector3 Extents()
		{
			Quaternion q = transform.rotation;
			Vector3 h = Half();
			Vector3 a = q * new Vector3(h.x, 0f, 0f), b = q * new Vector3(0f, h.y, 0f), c = q * new Vector3(0f, 0f, h.z);
			return new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z));
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal float WorldRadius()
		{
			Vector3 s = WorldScale();
			return radius * Math.Max(s.x, Math.Max(s.y, s.z));
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
	}

	public class Collision
	{
		public GameObject gameObject;
		public Rigidbody rigidbody;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(ray.origin, ray.direction, 0f, out hitInfo, maxDistance, layerMask);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(origin, direction.normalized, radius, out hitInfo, maxDistance, layerMask);
		}

		static bool Live(Collider c)
		{
			return c.enabled && c.gameObject.activeInHierarchy;
		}

		static bool Cast(Vector3 o, Vector3 d, float r, out RaycastHit hit, float max, int mask)
		{
			hit = new RaycastHit();
			hit.distance = float.PositiveInfinity;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				float t;
				Vector3 n;
				if (!Live(c) || (mask & (1 << c.gameObject.layer)) == 0 || !Hit(c, o, d, r, out t, out n) || t > max || t >= hit.distance)
					continue;
				hit.distance = t;
				hit.normal = n;
				hit.point = o + d * t - n * r;
			}
			if (hit.distance <= max)
				return true;
			hit = new RaycastHit();
			return false;
		}

		// Ray o + d*t (|d| = 1) against the shape grown by r; misses when o is inside, as Unity's casts do.
		static bool Hit(Collider c, Vector3 o, Vector3 d, float r, out float t, out Vector3 n)
		{
			t = 0f;
			n = Vector3.zero;
			SphereCollider s = c as SphereCollider;
			if (s != null)
			{
				float R = s.WorldRadius() + r;
				Vector3 oc = o - c.transform.position;
				float b = Vector3.Dot(oc, d), disc = b * b - (Vector3.Dot(oc, oc) - R * R);
				if (disc < 0f)
					return false;
				t = -b - (float)Math.Sqrt(disc);
				n = (o + d * t - c.transform.position).normalized;
				return t >= 0f;
			}
			BoxCollider box = c as BoxCollider;
			if (box == null)
				return false;
			Quaternion q = Quaternion.Inverse(box.transform.rotation);
			Vector3 lo = box.Local(o), ld = q * d, h = box.Half();
			float[] po = { lo.x, lo.y, lo.z }, pd = { ld.x, ld.y, ld.z }, ph = { h.x + r, h.y + r, h.z + r };
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = 0;
			float sign = 1f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(pd[i]) < 1e-8f)
				{
					if (Math.Abs(po[i]) > ph[i])
						return false;
					continue;
				}
				float t1 = (-ph[i] - po[i]) / pd[i], t2 = (ph[i] - po[i]) / pd[i];
				if (Math.Min(t1, t2) > tmin)
				{
					tmin = Math.Min(t1, t2);
					axis = i;
					sign = pd[i] > 0f ? -1f : 1f;
				}
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			if (tmin > tmax || tmin < 0f)
				return false;
			t = tmin;
			n = box.transform.rotation * new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
			return true;
		}

		// Contact of a against b: normal points from b towards a.
		static bool Contact(Collider a, Collider b, out Vector3 point, out Vector3 normal, out float depth)
		{
			point = normal = Vector3.zero;
			depth = 0f;
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			BoxCollider ba = a as BoxCollider, bb = b as BoxCollider;
			if (sa == null && sb != null)
			{
				bool hit = Contact(b, a, out point, out normal, out depth);
				normal = -normal;
				return hit;
			}
			if (sa != null)
			{
				float ra = sa.WorldRadius();
				Vector3 ca = a.transform.position;
				Vector3 q = sb != null ? b.transform.position : bb != null ? bb.Closest(ca) : ca;
				float rb = sb != null ? sb.WorldRadius() : 0f;
				Vector3 dv = ca - q;
				float dist = dv.magnitude;
				if ((sb == null && bb == null) || dist >= ra + rb)
					return false;
				depth = ra + rb - dist;
				normal = dist > 1e-6f ? dv / dist : Vector3.up;
				if (dist <= 1e-6f && bb != null)
				{
					float deep;
					normal = bb.Face(ca, out deep);
					depth = ra + deep;
					q = ca - normal * deep;
				}
				point = q + normal * rb;
				return true;
			}
			if (ba == null || bb == null)
				return false;
			// Two boxes: their world axis-aligned bounds.
			Vector3 pa = a.transform.position, pb = b.transform.position, ea = ba.Extents(), eb = bb.Extents();
			// Turned boxes therefore touch sooner than they would in Unity, which tests the
			// oriented shapes.
			float[] ca3 = { pa.x, pa.y, pa.z }, cb3 = { pb.x, pb.y, pb.z }, ea3 = { ea.x, ea.y, ea.z }, eb3 = { eb.x, eb.y, eb.z }, mid = new float[3];
			depth = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float lo = Math.Max(ca3[i] - ea3[i], cb3[i] - eb3[i]), hi = Math.Min(ca3[i] + ea3[i], cb3[i] + eb3[i]);
				if (hi <= lo)
					return false;
				mid[i] = (lo + hi) * 0.5f;
				if (hi - lo < depth)
				{
					depth = hi - lo;
					float s = ca3[i] >= cb3[i] ? 1f : -1f;
					normal = new Vector3(i == 0 ? s : 0f, i == 1 ? s : 0f, i == 2 ? s : 0f);
				}
			}
			point = new Vector3(mid[0], mid[1], mid[2]);
			return true;
		}

		static bool Moving(Rigidbody r)
		{
			return r != null && !r.isKinematic;
		}

		// One fixed step: move the bodies, then report new and lasting overlaps.
		internal static void Step(float dt)
		{
			foreach (Rigidbody r in Object.FindObjectsOfType<Rigidbody>())
			{
				if (!Moving(r) || r.sleeping || !r.gameObject.activeInHierarchy)
					continue;
				if (r.useGravity)
					r.velocity += gravity * dt;
				r.position += r.velocity * dt;
				Vector3 w = r.angularVelocity;
				if (w.magnitude > r.maxAngularVelocity)
					r.angularVelocity = w = w.normalized * r.maxAngularVelocity;
				if (w != Vector3.zero)
					r.rotation = Quaternion.Euler(w * (dt * Mathf.Rad2Deg)) * r.rotation;
			}
			List<(Collider, Rigidbody)> all = new List<(Collider, Rigidbody)>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (Live(c))
					all.Add((c, c.body));
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					(Collider a, Rigidbody ra) = all[i];
					(Collider b, Rigidbody rb) = all[j];
					bool trigger = a.isTrigger || b.isTrigger;
					Vector3 p, n;
					float depth;
					// Two static shapes, one body, or (for solids) no moving body: nothing to report.
					if (ra == rb || (!trigger && !Moving(ra) && !Moving(rb)) || !Live(a) || !Live(b) || !Contact(a, b, out p, out n, out depth))
						continue;
					(Collider, Collider) key = (a, b);
					now.Add(key);
					if (trigger)
					{
						if (!touching.Contains(key))
						{
							a.gameObject.SendMessage("OnTriggerEnter", b);
							b.gameObject.SendMessage("OnTriggerEnter", a);
						}
						continue;
					}
					Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
					if (!touching.Contains(key))
					{
						// Two moving bodies each take half the push whatever their mass, while
						// Unity weighs the response by the bodies' masses.
						float share = Moving(ra) && Moving(rb) ? 0.5f : 1f;
						Bounce(ra, n, depth * share);
						Bounce(rb, -n, depth * share);
						a.gameObject.SendMessage("OnCollisionEnter", Report(b, rb, vb - va, p, n));
						b.gameObject.SendMessage("OnCollisionEnter", Report(a, ra, va - vb, p, -n));
					}
					// Stay on the first step too: in Unity the bounce leaves the pair touching for the next step
					a.gameObject.SendMessage("OnCollisionStay", Report(b, rb, vb - va, p, n));
					b.gameObject.SendMessage("OnCollisionStay", Report(a, ra, va - vb, p, -n));
				}
			// OnCollisionExit, OnTriggerStay and OnTriggerExit are never sent here, while Unity
			// sends them as pairs keep touching or separate.
			touching = now;
		}

		// The moving body leaves the overlap and its velocity is reflected on the normal (pointing towards it).
		static void Bounce(Rigidbody r, Vector3 n, float depth)
		{
			if (!Moving(r))
				return;
			r.position += n * depth;
			// The velocity is mirrored, so a body bounces back at full speed, while Unity's
			// default material has no bounciness and stops the motion along the normal.
			if (Vector3.Dot(r.velocity, n) < 0f)
				r.velocity = Vector3.Reflect(r.velocity, n);
		}

		static Collision Report(Collider other, Rigidbody body, Vector3 relative, Vector3 p, Vector3 n)
		{
			Collision c = new Collision();
			c.gameObject = other.gameObject;
			c.rigidbody = body;
			c.relativeVelocity = relative;
			// A single contact point is reported, while Unity can list several for one touch, such
			// as a box resting on a face.
			c.contacts = new ContactPoint[] { new ContactPoint { point = p, normal = n } };
			return c;
		}
	}
}
