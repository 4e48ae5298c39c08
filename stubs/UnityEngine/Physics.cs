// Stand-in of the engine API (UnityEngine), headless: colliders and contacts. After each fixed step every sphere
// collider is tested against every box collider (the sphere's path since the last step is swept, so a fast ball does
// not pass through a thin net); touching pairs get OnCollisionEnter, then OnCollisionStay, then OnCollisionExit, sent
// to both objects. Colliders sit at their object's origin. Nothing else is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component { }

	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;

		[NonSerialized] internal Vector3? lastCenter;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}

	public struct ContactPoint
	{
		internal Vector3 m_point, m_normal;
		internal Collider m_other;

		public Vector3 point { get { return m_point; } }
		// Points away from the other collider, towards this one.
		public Vector3 normal { get { return m_normal; } }
		public Collider otherCollider { get { return m_other; } }
	}

	public class Collision
	{
		internal ContactPoint[] m_contacts;

		public ContactPoint[] contacts { get { return m_contacts; } }
	}

	public class InteractiveCloth : Component
	{
		public void AddForceAtPosition(Vector3 force, Vector3 position, float radius) { }
	}

	internal static class Physics
	{
		// A sphere that jumps further than this in one fixed step was moved there, not flying: only its end point is tested.
		const float MaxSweep = 1f;
		static readonly HashSet<KeyValuePair<SphereCollider, BoxCollider>> touching = new HashSet<KeyValuePair<SphereCollider, BoxCollider>>();

		internal static void Reset() { touching.Clear(); }

		static bool Live(Collider c) { return !c.destroyed && Engine.InScene(c.gameObject) && c.gameObject.activeInHierarchy; }

		internal static void Step()
		{
			List<SphereCollider> spheres = new List<SphereCollider>();
			List<BoxCollider> boxes = new List<BoxCollider>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				foreach (Component c in go.components)
				{
					if (c is SphereCollider s)
					{
						if (Live(s))
							spheres.Add(s);
						else
							s.lastCenter = null;
					}
					else if (c is BoxCollider b && Live(b))
						boxes.Add(b);
				}
			}
			touching.RemoveWhere(p => !Live(p.Key) || !Live(p.Value));
			foreach (SphereCollider s in spheres)
			{
				Vector3 cur = s.transform.position;
				Vector3 prev = s.lastCenter ?? cur;
				if ((cur - prev).magnitude > MaxSweep)
					prev = cur;
				bool moved = (cur - prev).sqrMagnitude > 1e-12f;
				Vector3 ls = s.transform.lossyScale;
				float r = s.radius * Math.Max(Math.Abs(ls.x), Math.Max(Math.Abs(ls.y), Math.Abs(ls.z)));
				foreach (BoxCollider b in boxes)
				{
					if (b.gameObject == s.gameObject || !Live(s) || !Live(b))
						continue;
					KeyValuePair<SphereCollider, BoxCollider> pair = new KeyValuePair<SphereCollider, BoxCollider>(s, b);
					bool was = touching.Contains(pair);
					if (!moved && !was)
						continue;
					// a new contact is searched along the path; one that exists is kept only while the sphere still touches
					Vector3 point, normal;
					bool hit = was ? Touch(cur, r, b, out point, out normal) : Sweep(prev, cur, r, b, out point, out normal);
					if (hit)
					{
						if (!was)
							touching.Add(pair);
						string phase = was ? "Stay" : "Enter";
						Deliver(s.gameObject, "OnCollision" + phase, MakeCollision(b, point, normal));
						Deliver(b.gameObject, "OnCollision" + phase, MakeCollision(s, point, -normal));
					}
					else if (was)
					{
						touching.Remove(pair);
						Deliver(s.gameObject, "OnCollisionExit", MakeCollision(b, point, normal));
						Deliver(b.gameObject, "OnCollisionExit", MakeCollision(s, point, -normal));
					}
				}
				s.lastCenter = Live(s) ? s.transform.position : (Vector3?)null;
			}
		}

		static Collision MakeCollision(Collider other, Vector3 point, Vector3 normal)
		{
			return new Collision { m_contacts = new[] { new ContactPoint { m_point = point, m_normal = normal, m_other = other } } };
		}

		static void Deliver(GameObject go, string message, object arg)
		{
			if (go.destroyed || !go.activeInHierarchy)
				return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
					Engine.Send(mb, message, arg);
		}

		// The first position along prev -> cur where the sphere touches the box.
		static bool Sweep(Vector3 prev, Vector3 cur, float r, BoxCollider b, out Vector3 point, out Vector3 normal)
		{
			float dist = (cur - prev).magnitude;
			int n = Math.Max(1, Math.Min(256, (int)Math.Ceiling(dist / Math.Max(1e-3f, r * 0.5f))));
			for (int k = 1; k <= n; k++)
			{
				Vector3 p = prev + (cur - prev) * ((float)k / n);
				if (Touch(p, r, b, out point, out normal))
					return true;
			}
			point = cur;
			normal = Vector3.up;
			return false;
		}

		static bool Touch(Vector3 p, float r, BoxCollider b, out Vector3 point, out Vector3 normal)
		{
			Transform t = b.transform;
			Vector3 half = Vector3.Scale(b.size, new Vector3(0.5f, 0.5f, 0.5f));
			Vector3 local = t.InverseTransformPoint(p);
			Vector3 closest = new Vector3(Clamp(local.x, half.x), Clamp(local.y, half.y), Clamp(local.z, half.z));
			point = t.TransformPoint(closest);
			Vector3 d = p - point;
			float len = d.magnitude;
			if (len > 1e-6f)
			{
				normal = d / len;
				return len <= r;
			}
			// centre inside the box: push out through the nearest face
			float dx = half.x - Math.Abs(local.x), dy = half.y - Math.Abs(local.y), dz = half.z - Math.Abs(local.z);
			Vector3 axis;
			if (dx <= dy && dx <= dz)
				axis = new Vector3(local.x >= 0f ? 1f : -1f, 0f, 0f);
			else if (dy <= dz)
				axis = new Vector3(0f, local.y >= 0f ? 1f : -1f, 0f);
			else
				axis = new Vector3(0f, 0f, local.z >= 0f ? 1f : -1f);
			Vector3 face = local;
			if (axis.x != 0f) face.x = axis.x * half.x;
			if (axis.y != 0f) face.y = axis.y * half.y;
			if (axis.z != 0f) face.z = axis.z * half.z;
			point = t.TransformPoint(face);
			normal = (t.rotation * axis).normalized;
			return true;
		}

		static float Clamp(float v, float h) { return v < -h ? -h : v > h ? h : v; }
	}
}
