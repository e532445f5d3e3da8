// Stand-in for the Unity engine: touch and mouse input, fed by the host.
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input {
		static List<Touch> touches = new List<Touch>();
		static bool[] mouse = new bool[3], pressed = new bool[3];
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition;

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetMouseButton(int button) { return mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return pressed[button]; }
		public static bool GetButton(string buttonName) { return false; }
		public static float GetAxis(string axisName) {
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		/// <summary>Host: a touch for the next frame only, moved by deltaPosition since the last frame.</summary>
		public static void SetTouch(Vector2 position, TouchPhase phase, Vector2 deltaPosition = default(Vector2)) { touches.Add(new Touch { position = position, phase = phase, deltaPosition = deltaPosition }); }
		/// <summary>Host: holds a mouse button down (or lets it go) at a screen point; a new press counts as down for the next frame only.</summary>
		public static void SetMouse(int button, bool down, Vector3 position) {
			pressed[button] = down && !mouse[button];
			mouse[button] = down;
			mousePosition = position;
		}
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		internal static void EndFrame() { touches.Clear(); pressed = new bool[3]; }
		internal static void Reset() {
			touches.Clear();
			mouse = new bool[3];
			pressed = new bool[3];
			axes.Clear();
			mousePosition = Vector3.zero;
		}
	}
}
