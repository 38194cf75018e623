// Stand-in for Unity's 2D physics: colliders, Rigidbody2D, Physics2D raycasts and trigger messages (no engine here)
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
	public enum ForceMode2D { Impulse = 1 }
	public enum RigidbodyType2D { Dynamic = 0, Static = 2 }

	public abstract class Collider2D : Behaviour
	{
		[SerializeField] bool m_IsTrigger;
		[SerializeField] Vector2 m_Offset;

		public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
		public Vector2 offset { get => m_Offset; set => m_Offset = value; }
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

		internal Vector2 Center => transform.TransformPoint(offset);
		internal Vector2 Scale { get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(s.x), Math.Abs(s.y)); } }
		internal float Angle => transform.eulerAngles.z * Mathf.Deg2Rad;
		internal abstract bool Contains(Vector2 p);
		// Entry along the unit direction d from o, within max: distance and surface normal.
		internal abstract bool Cast(Vector2 o, Vector2 d, float max, out float distance, out Vector2 normal);
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = Vector2.one;

		public Vector2 size { get => m_Size; set => m_Size = value; }

		internal Vector2 Half => new Vector2(size.x * Scale.x * 0.5f, size.y * Scale.y * 0.5f);
		internal Vector2 AxisX => new Vector2((float)Math.Cos(Angle), (float)Math.Sin(Angle));
		internal Vector2 AxisY => new Vector2(-(float)Math.Sin(Angle), (float)Math.Cos(Angle));
		internal Vector2 ToLocal(Vector2 p) { Vector2 d = p - Center; return new Vector2(Vector2.Dot(d, AxisX), Vector2.Dot(d, AxisY)); }
		internal Vector2[] Corners()
		{
			Vector2 c = Center, ax = AxisX * Half.x, ay = AxisY * Half.y;
			return new[] { c + ax + ay, c - ax + ay, c - ax - ay, c + ax - ay };
		}
		internal override bool Contains(Vector2 p) { Vector2 l = ToLocal(p); return Math.Abs(l.x) <= Half.x && Math.Abs(l.y) <= Half.y; }
		internal override bool Cast(Vector2 o, Vector2 d, float max, out float distance, out Vector2 normal)
		{
			distance = 0f; normal = -d;
			if (Contains(o)) return true;
			Vector2 lo = ToLocal(o), ld = new Vector2(Vector2.Dot(d, AxisX), Vector2.Dot(d, AxisY)), h = Half;
			float tmin = 0f, tmax = max;
			int axis = -1; float sign = 0f;
			for (int i = 0; i < 2; i++)
			{
				float p = i == 0 ? lo.x : lo.y, v = i == 0 ? ld.x : ld.y, e = i == 0 ? h.x : h.y;
				if (Math.Abs(v) < 1e-9f) { if (Math.Abs(p) > e) return false; continue; }
				float t1 = (-e - p) / v, t2 = (e - p) / v;
				float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
				if (near > tmin) { tmin = near; axis = i; sign = v > 0 ? -1f : 1f; }
				tmax = Math.Min(tmax, far);
				if (tmin > tmax) return false;
			}
			if (axis < 0) return false;
			distance = tmin;
			normal = (axis == 0 ? AxisX : AxisY) * sign;
			return true;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] float m_Radius = 0.5f;

		public float radius { get => m_Radius; set => m_Radius = value; }

		internal float WorldRadius => radius * Math.Max(Scale.x, Scale.y);
		internal override bool Contains(Vector2 p) => (p - Center).sqrMagnitude <= WorldRadius * WorldRadius;
		internal override bool Cast(Vector2 o, Vector2 d, float max, out float distance, out Vector2 normal)
		{
			distance = 0f; normal = -d;
			if (Contains(o)) return true;
			Vector2 m = o - Center;
			float b = Vector2.Dot(m, d), c = m.sqrMagnitude - WorldRadius * WorldRadius, disc = b * b - c;
			if (b > 0f || disc < 0f) return false;
			float t = -b - (float)Math.Sqrt(disc);
			if (t > max) return false;
			distance = Math.Max(t, 0f);
			normal = (o + d * distance - Center).normalized;
			return true;
		}
	}

	public class Rigidbody2D : Component
	{
		internal Vector2 _force;

		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		[SerializeField] float m_GravityScale = 1f;
		[SerializeField] float m_Mass = 1f;
		[SerializeField] RigidbodyType2D m_BodyType;
		[SerializeField] bool m_Simulated = true;

		public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
		public float mass { get => m_Mass; set => m_Mass = value; }
		public RigidbodyType2D bodyType { get => m_BodyType; set => m_BodyType = value; }
		public bool simulated { get => m_Simulated; set => m_Simulated = value; }
		public Vector2 position
		{
			get => transform.position;
			set => transform.position = new Vector3(value.x, value.y, transform.position.z);
		}
		public float rotation
		{
			// Read back from eulerAngles, so the angle wraps into 0 to 360, while Unity's
			// Rigidbody2D.rotation keeps the unwrapped angle.
			get => transform.eulerAngles.z;
			set => transform.rotation = Quaternion.Euler(0f, 0f, value);
		}

		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (mode == ForceMode2D.Impulse) velocity += force / mass;
			else _force += force;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics2D
	{
		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
		static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

		static IEnumerable<Collider2D> Colliders() => Host.LiveObjects.Where(g => g.activeInHierarchy).ToArray()
			.SelectMany(g => g._components.OfType<Collider2D>()).Where(c => !c._destroyed && c.enabled && (c.attachedRigidbody == null || c.attachedRigidbody.simulated));

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			var hit = new RaycastHit2D();
			if (direction.sqrMagnitude < 1e-12f) return hit;
			Vector2 d = direction.normalized;
			float best = float.PositiveInfinity, max = float.IsInfinity(distance) ? 1e9f : distance;
			foreach (Collider2D c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.Cast(origin, d, max, out float dist, out Vector2 normal) && dist < best)
				{
					best = dist;
					hit = new RaycastHit2D { collider = c, distance = dist, point = origin + d * dist, normal = normal };
				}
			}
			return hit;
		}

		internal static void ResetContacts() => _touching.Clear();

		/// <summary>
		/// Bodies move without colliding here: only trigger overlaps are found, so
		/// OnCollisionEnter2D and the other collision messages are never sent, and solid colliders
		/// pass through each other, unlike in Unity.
		/// </summary>
		internal static void Step(float dt)
		{
			foreach (Rigidbody2D rb in Host.LiveObjects.Where(g => g.activeInHierarchy).ToArray().SelectMany(g => g._components.OfType<Rigidbody2D>()).ToArray())
			{
				if (rb._destroyed || !rb.simulated || rb.bodyType == RigidbodyType2D.Static) continue;
				if (rb.bodyType == RigidbodyType2D.Dynamic)
				{
					rb.velocity += (gravity * rb.gravityScale + rb._force / rb.mass) * dt;
					rb._force = Vector2.zero;
				}
				if (rb.velocity != Vector2.zero) rb.position += rb.velocity * dt;
				if (rb.angularVelocity != 0f) rb.rotation += rb.angularVelocity * dt;
			}

			Collider2D[] cs = Colliders().ToArray();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < cs.Length; i++)
				for (int j = i + 1; j < cs.Length; j++)
				{
					Collider2D a = cs[i], b = cs[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					// Layers are not checked here, while in Unity the layer collision matrix can
					// keep a pair from ever triggering.
					if (!(a.isTrigger || b.isTrigger) || ra == null && rb == null || ra == rb) continue;
					if (Overlap(a, b)) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
				}
			var previous = _touching;
			_touching = now;
			// Only Enter and Exit are sent here, while Unity also sends OnTriggerStay2D each step
			// for as long as a pair keeps touching.
			foreach (var pair in now) if (!previous.Contains(pair)) Notify(pair.Item1, pair.Item2, "OnTriggerEnter2D");
			foreach (var pair in previous)
				if (!now.Contains(pair) && pair.Item1.isActiveAndEnabled && pair.Item2.isActiveAndEnabled) Notify(pair.Item1, pair.Item2, "OnTriggerExit2D");
		}

		static void Notify(Collider2D a, Collider2D b, string message)
		{
			Send(a, b, message);
			Send(b, a, message);
		}

		static void Send(Collider2D self, Collider2D other, string message)
		{
			if (self._destroyed || !self.gameObject.activeInHierarchy) return;
			Host.SendMessageTo(self.gameObject, message, other, true, false);
			Rigidbody2D rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) Host.SendMessageTo(rb.gameObject, message, other, true, false);
		}

		static bool Overlap(Collider2D a, Collider2D b)
		{
			if (a is CircleCollider2D ca && b is CircleCollider2D cb)
			{
				float r = ca.WorldRadius + cb.WorldRadius;
				return (ca.Center - cb.Center).sqrMagnitude < r * r;
			}
			if (a is BoxCollider2D ba && b is BoxCollider2D bb) return BoxBox(ba, bb);
			var box = (a as BoxCollider2D) ?? (BoxCollider2D)b;
			var circle = (a as CircleCollider2D) ?? (CircleCollider2D)b;
			Vector2 l = box.ToLocal(circle.Center), h = box.Half;
			Vector2 closest = new Vector2(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y));
			return (l - closest).sqrMagnitude < circle.WorldRadius * circle.WorldRadius;
		}

		static bool BoxBox(BoxCollider2D a, BoxCollider2D b)
		{
			Vector2[] ca = a.Corners(), cb = b.Corners();
			foreach (Vector2 axis in new[] { a.AxisX, a.AxisY, b.AxisX, b.AxisY })
			{
				float minA = ca.Min(p => Vector2.Dot(p, axis)), maxA = ca.Max(p => Vector2.Dot(p, axis));
				float minB = cb.Min(p => Vector2.Dot(p, axis)), maxB = cb.Max(p => Vector2.Dot(p, axis));
				if (maxA <= minB || maxB <= minA) return false;
			}
			return true;
		}
	}
}
