// Stand-in for Unity's plain 2D physics: bodies moved by velocity, colliders, contact messages and queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Impulse }

	public class Rigidbody2D : Component
	{
		internal Vector2? moveTo;
		internal float? rotateTo;
		public Vector2 velocity;
		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public float rotation
		{
			get { return transform.eulerAngles.z; }
			set { Vector3 e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); }
		}
		public void MovePosition(Vector2 p) { moveTo = p; }
		public void MoveRotation(float angle) { rotateTo = angle; }
		// The game only gives impulses, to bodies of mass 1.
		public void AddForce(Vector2 force, ForceMode2D mode) { velocity += force; }
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		public bool isTrigger;
		public Rigidbody2D attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody2D>(); } }
		internal Vector2 Center { get { return transform.TransformPoint(offset); } }
		internal virtual bool Contains(Vector2 p) { return false; }
		internal virtual float Reach { get { return 0; } }
		// The point of this shape nearest to p (p itself when inside).
		internal virtual Vector2 Nearest(Vector2 p) { return Center; }
		/// <summary>
		/// Tests whether the two shapes overlap at the moment of the call and pays no regard to
		/// ignored layers, whereas Unity answers from the contacts found at the last physics step.
		/// </summary>
		public bool IsTouching(Collider2D other) { return Physics2D.Overlap(this, other); }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
		internal override float Reach { get { return WorldRadius; } }
		internal override bool Contains(Vector2 p) { return (p - Center).magnitude <= WorldRadius; }
		internal override Vector2 Nearest(Vector2 p)
		{
			Vector2 d = p - Center;
			return d.magnitude <= WorldRadius ? p : Center + d.normalized * WorldRadius;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override float Reach { get { Vector3 s = transform.lossyScale; return new Vector2(size.x * s.x, size.y * s.y).magnitude / 2; } }
		Vector2 Local(Vector2 p) { Vector3 l = transform.InverseTransformPoint(p); return new Vector2(l.x, l.y) - offset; }
		internal override bool Contains(Vector2 p) { Vector2 l = Local(p); return Mathf.Abs(l.x) <= size.x / 2 && Mathf.Abs(l.y) <= size.y / 2; }
		internal override Vector2 Nearest(Vector2 p)
		{
			Vector2 l = Local(p);
			return transform.TransformPoint(offset + new Vector2(Math.Clamp(l.x, -size.x / 2, size.x / 2), Math.Clamp(l.y, -size.y / 2, size.y / 2)));
		}
	}

	public class BoxCollider : Component
	{
		public Vector3 center, size = Vector3.one;
	}

	public struct ContactPoint2D
	{
		public Vector2 point;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public ContactPoint2D[] contacts;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public float distance;
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~4;
		static bool[,] ignored = new bool[32, 32];
		static HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>>();

		internal static void Reset() { ignored = new bool[32, 32]; touching.Clear(); }
		public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { ignored[a, b] = ignored[b, a] = ignore; }

		static IEnumerable<Collider2D> Colliders(int mask)
		{
			return Host.FindAll<Collider2D>().Where(c => c.isActiveAndEnabled && (mask & (1 << c.gameObject.layer)) != 0);
		}

		// Two shapes overlap when the nearest point of one to the other's centre lies in the other,
		// or either centre lies in the other shape.
		internal static bool Overlap(Collider2D a, Collider2D b)
		{
			if ((a.Center - b.Center).magnitude > a.Reach + b.Reach + 1e-4f) return false;
			return b.Contains(a.Nearest(b.Center)) || a.Contains(b.Nearest(a.Center)) || a.Contains(b.Center) || b.Contains(a.Center);
		}

		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			foreach (Rigidbody2D body in Host.FindAll<Rigidbody2D>().Where(r => r.gameObject.activeInHierarchy)) {
				// A body here moves only by its velocity or a pending MovePosition, with no
				// gravity, drag or pushing apart of touching shapes, unlike a dynamic Rigidbody2D
				// in Unity.
				body.position = body.moveTo ?? body.position + body.velocity * dt;
				if (body.rotateTo.HasValue) body.rotation = body.rotateTo.Value;
				body.moveTo = null;
				body.rotateTo = null;
			}
			List<Collider2D> all = Colliders(-1).ToList();
			HashSet<Tuple<Collider2D, Collider2D>> now = new HashSet<Tuple<Collider2D, Collider2D>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++) {
					Collider2D a = all[i], b = all[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || ra == rb || ignored[a.gameObject.layer, b.gameObject.layer]) continue;
					if (Overlap(a, b)) now.Add(Tuple.Create(a, b));
				}
			foreach (Tuple<Collider2D, Collider2D> pair in now)
				Contact(pair, touching.Contains(pair) ? "Stay2D" : "Enter2D");
			foreach (Tuple<Collider2D, Collider2D> pair in touching.Where(p => !now.Contains(p)).ToList())
				if (pair.Item1.isActiveAndEnabled && pair.Item2.isActiveAndEnabled) Contact(pair, "Exit2D");
			touching = now;
		}

		static void Contact(Tuple<Collider2D, Collider2D> pair, string phase)
		{
			Collider2D a = pair.Item1, b = pair.Item2;
			bool trigger = a.isTrigger || b.isTrigger;
			Vector2 point = a.Nearest(b.Center);
			Deliver(a, b, trigger, phase, point);
			Deliver(b, a, trigger, phase, point);
		}

		static void Deliver(Collider2D self, Collider2D other, bool trigger, string phase, Vector2 point)
		{
			if (self.destroyed || other.destroyed) return;
			object arg = trigger ? (object)other : new Collision2D { collider = other, contacts = phase == "Exit2D" ? new ContactPoint2D[0] : new[] { new ContactPoint2D { point = point } } };
			List<GameObject> targets = new List<GameObject> { self.gameObject };
			Rigidbody2D body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
			foreach (GameObject go in targets)
				foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
					if (b.isActiveAndEnabled) World.Send(b, (trigger ? "OnTrigger" : "OnCollision") + phase, arg);
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			Vector2 dir = direction.normalized;
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			if (dir == Vector2.zero) return hits.ToArray();
			foreach (Collider2D c in Colliders(layerMask)) {
				// March along the ray to the first point inside the shape (a small fixed step, then refined).
				Vector2 to = c.Center - origin;
				float along = to.x * dir.x + to.y * dir.y, limit = Mathf.Min(distance, along + c.Reach);
				float step = Mathf.Max(c.Reach / 8, 1e-3f);
				if ((to - dir * along).magnitude > c.Reach) continue;
				for (float t = Mathf.Max(0, along - c.Reach); t <= limit; t += step) {
					if (!c.Contains(origin + dir * t)) continue;
					float lo = Mathf.Max(0, t - step), hi = t;
					for (int k = 0; k < 12 && hi > 0; k++) { float m = (lo + hi) / 2; if (c.Contains(origin + dir * m)) hi = m; else lo = m; }
					hits.Add(new RaycastHit2D { collider = c, point = origin + dir * hi, distance = hi });
					break;
				}
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Colliders(layerMask).Where(c => (c.Nearest(point) - point).magnitude <= radius).ToArray();
		}

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			return Colliders(layerMask).Where(c => c.Contains(point)).ToArray();
		}
	}
}
