/*
 * Stand-in for Unity's physics components (Unity is not available here): box colliders whose world
 * boxes Engine checks for overlaps on each fixed step, and bodies that are not simulated.
 */
using System;

namespace UnityEngine {

	public class Collider : Behaviour {
		public bool isTrigger;
		internal virtual Vector3 min { get { return transform.position; } }
		internal virtual Vector3 max { get { return transform.position; } }

		// The world box around a box centred on its object, turned and scaled with it.
		internal static void WorldBox(Transform t, Vector3 size, out Vector3 min, out Vector3 max) {
			Vector3 c = t.position;
			Vector3 e = Vector3.Scale(t.lossyScale, size) * 0.5f;
			Quaternion r = t.rotation;
			Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
			Vector3 ext = new Vector3(
				Math.Abs(ax.x * e.x) + Math.Abs(ay.x * e.y) + Math.Abs(az.x * e.z),
				Math.Abs(ax.y * e.x) + Math.Abs(ay.y * e.y) + Math.Abs(az.y * e.z),
				Math.Abs(ax.z * e.x) + Math.Abs(ay.z * e.y) + Math.Abs(az.z * e.z));
			min = c - ext;
			max = c + ext;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;
		internal override Vector3 min { get { Vector3 lo, hi; WorldBox(transform, size, out lo, out hi); return lo; } }
		internal override Vector3 max { get { Vector3 lo, hi; WorldBox(transform, size, out lo, out hi); return hi; } }
	}

	// 2D boxes lie in the XY plane and span all depths.
	public class Collider2D : Behaviour {
		public bool isTrigger;
		public Vector2 size = Vector2.one;
		internal Vector3 min { get { Vector3 lo, hi; Collider.WorldBox(transform, new Vector3(size.x, size.y, 0), out lo, out hi); return new Vector3(lo.x, lo.y, float.MinValue); } }
		internal Vector3 max { get { Vector3 lo, hi; Collider.WorldBox(transform, new Vector3(size.x, size.y, 0), out lo, out hi); return new Vector3(hi.x, hi.y, float.MaxValue); } }
	}

	public class BoxCollider2D : Collider2D { }

	public class Rigidbody : Component {
		public bool isKinematic;
		public void WakeUp() { }
		public void Sleep() { }
	}

	public class Rigidbody2D : Component {
		public Vector2 position {
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}
		public void MovePosition(Vector2 target) { position = target; }
	}

	public struct ContactPoint {
		public Vector3 point;
	}

	public class Collision {
		public GameObject gameObject;
		public ContactPoint[] contacts;
		public Collision(GameObject other, Vector3 point) {
			gameObject = other;
			contacts = new[] { new ContactPoint { point = point } };
		}
	}
}
