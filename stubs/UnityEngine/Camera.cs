// Stand-in for the Unity engine: Camera projections for the fixed Screen size (the camera looks along its
// transform's +z, left-handed, y up; the viewport fills the screen), frustum planes and their box test.
using System;

namespace UnityEngine {
	public partial class Camera : Behaviour {
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main {
			get {
				foreach (GameObject go in EngineHost.SceneObjects())
					if (go.tag == "MainCamera" && go.activeInHierarchy)
						foreach (Component c in go.components)
							if (c is Camera && ((Camera)c).enabled && !c.destroyed)
								return (Camera)c;
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

		// Half the view's height at a depth along the view.
		float HalfHeight(float _depth) { return orthographic ? orthographicSize : _depth * MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		// Viewport (0..1 across the screen, z the depth in world units) to world and back.
		public Vector3 ViewportToWorldPoint(Vector3 _position) {
			float h = HalfHeight(_position.z), w = h * aspect;
			Vector3 local = new Vector3((_position.x - 0.5f) * 2f * w, (_position.y - 0.5f) * 2f * h, _position.z);
			return transform.position + transform.rotation * local;
		}
		Vector3 WorldToViewportPoint(Vector3 _position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (_position - transform.position);
			float h = HalfHeight(local.z), w = h * aspect;
			return new Vector3(0.5f + local.x / (2f * w), 0.5f + local.y / (2f * h), local.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 _position) {
			Vector3 v = WorldToViewportPoint(_position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 _position) {
			return ViewportToWorldPoint(new Vector3(_position.x / Screen.width, _position.y / Screen.height, _position.z));
		}
		// From the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 _position) {
			Vector3 origin = ScreenToWorldPoint(new Vector3(_position.x, _position.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}
	}

	// The points p with Dot(normal, p) + distance == 0; the normal side is positive.
	public struct Plane {
		public Vector3 normal;
		public float distance;

		public Plane(Vector3 _inNormal, Vector3 _inPoint) {
			normal = _inNormal.normalized;
			distance = -Vector3.Dot(normal, _inPoint);
		}
		public float GetDistanceToPoint(Vector3 _inPt) { return Vector3.Dot(normal, _inPt) + distance; }
	}

	public static class GeometryUtility {
		// Left, right, bottom, top, near, far; each normal points into the view.
		public static Plane[] CalculateFrustumPlanes(Camera _camera) {
			Vector3[] c = new Vector3[8];
			for (int i = 0; i < 8; i++)
				c[i] = _camera.ViewportToWorldPoint(new Vector3(i & 1, (i >> 1) & 1, (i & 4) == 0 ? _camera.nearClipPlane : _camera.farClipPlane));
			Vector3 centre = Vector3.zero;
			foreach (Vector3 p in c)
				centre += p / 8f;
			int[][] faces = { new[] { 0, 2, 4 }, new[] { 1, 3, 5 }, new[] { 0, 1, 4 }, new[] { 2, 3, 6 }, new[] { 0, 1, 2 }, new[] { 4, 5, 6 } };
			Plane[] planes = new Plane[6];
			for (int i = 0; i < 6; i++) {
				Vector3 a = c[faces[i][0]], b = c[faces[i][1]], d = c[faces[i][2]];
				Plane p = new Plane(Vector3.Cross(b - a, d - a), a);
				if (p.GetDistanceToPoint(centre) < 0f)
					p = new Plane(-p.normal, a);
				planes[i] = p;
			}
			return planes;
		}
		// False when the box lies wholly on the outer side of a plane.
		public static bool TestPlanesAABB(Plane[] _planes, Bounds _bounds) {
			Vector3 lo = _bounds.min, hi = _bounds.max;
			foreach (Plane p in _planes) {
				Vector3 far = new Vector3(p.normal.x >= 0f ? hi.x : lo.x, p.normal.y >= 0f ? hi.y : lo.y, p.normal.z >= 0f ? hi.z : lo.z);
				if (p.GetDistanceToPoint(far) < 0f)
					return false;
			}
			return true;
		}
	}
}
