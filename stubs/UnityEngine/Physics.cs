// Stand-in for the Unity engine: box colliders, trigger overlaps each frame and raycasts.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public partial class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			float d;
			hitInfo = new RaycastHit();
			// Only the collider's axis-aligned world bounds are tested, so a rotated box is hit
			// anywhere inside its larger enclosing box; Unity tests the collider's true shape.
			if (!bounds.IntersectRay(ray, out d) || d > distance)
				return false;
			hitInfo = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
			return true;
		}
	}

	public partial class BoxCollider : Collider {
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		// The world box that holds the rotated and scaled local box.
		public override Bounds bounds {
			get {
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++) {
					Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
					b.Encapsulate(transform.TransformPoint(corner));
				}
				return b;
			}
		}
	}

	public partial class Rigidbody : Component {
		public bool isKinematic;
		public bool useGravity = true;
		public Vector3 velocity;
	}

	public struct RaycastHit {
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics {
		public const int DefaultRaycastLayers = -5;
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		static List<Collider> Active() {
			List<Collider> found = new List<Collider>();
			foreach (GameObject go in EngineHost.SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider && ((Collider)c).enabled && !c.destroyed)
							found.Add((Collider)c);
			return found;
		}

		// Trigger messages for every pair of overlapping colliders of which one is a trigger.
		internal static void Simulate() {
			List<Collider> all = Active();
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++) {
					Collider a = all[i], b = all[j];
					// No Rigidbody is needed here; Unity sends trigger messages only when at least
					// one of the two has a Rigidbody.
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.bounds.Intersects(b.bounds))
						now.Add(Tuple.Create(a, b));
				}
			foreach (Tuple<Collider, Collider> pair in now) {
				string message = touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
				Notify(pair, message);
			}
			foreach (Tuple<Collider, Collider> pair in touching)
				if (!now.Contains(pair) && !pair.Item1.destroyed && !pair.Item2.destroyed)
					Notify(pair, "OnTriggerExit");
			touching = now;
		}
		static void Notify(Tuple<Collider, Collider> pair, string message) {
			foreach (Component c in pair.Item1.gameObject.components.ToArray())
				if (c is MonoBehaviour && ((MonoBehaviour)c).live && !pair.Item2.destroyed)
					EngineHost.Message((MonoBehaviour)c, message, pair.Item2);
			foreach (Component c in pair.Item2.gameObject.components.ToArray())
				if (c is MonoBehaviour && ((MonoBehaviour)c).live && !pair.Item1.destroyed)
					EngineHost.Message((MonoBehaviour)c, message, pair.Item1);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) {
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Active()) {
				RaycastHit hit;
				if (((1 << c.gameObject.layer) & layerMask) != 0 && c.Raycast(ray, out hit, distance))
					hits.Add(hit);
			}
			// Hits come nearest first; Unity's RaycastAll returns them in no set order.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) {
			return Raycast(new Ray(origin, direction), out hitInfo, distance);
		}
	}
}
