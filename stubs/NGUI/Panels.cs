// Stand-in for NGUI: UIRoot, UIPanel, UIScrollView and SpringPanel (which springs a panel's local position to a target).
using UnityEngine;

public class UIRoot : MonoBehaviour {
	public int manualHeight = 720;
}

public class UIPanel : MonoBehaviour {
	// Centre x, y and size x, y of the clipped area.
	public Vector4 clipRange;
}

public class UIScrollView : MonoBehaviour { }

public class SpringPanel : MonoBehaviour {
	public Vector3 target;
	public float strength = 10f;

	// Starts (or retargets) the spring on _go; it runs until the position is reached.
	public static SpringPanel Begin(GameObject _go, Vector3 _pos, float _strength) {
		SpringPanel sp = _go.GetComponent<SpringPanel>();
		if (sp == null)
			sp = _go.AddComponent<SpringPanel>();
		sp.target = _pos;
		sp.strength = _strength;
		sp.enabled = true;
		return sp;
	}

	void Update() {
		Vector3 p = Vector3.Lerp(transform.localPosition, target, 1f - System.MathF.Exp(-strength * Time.deltaTime));
		if ((p - target).sqrMagnitude < 0.0001f) {
			p = target;
			enabled = false;
		}
		transform.localPosition = p;
	}
}

public class UIDraggableCamera : MonoBehaviour { }

public class UIDragCamera : MonoBehaviour {
	public UIDraggableCamera draggableCamera;
}

public class UIViewport : MonoBehaviour {
	public Transform topLeft;
	public Transform bottomRight;
}
