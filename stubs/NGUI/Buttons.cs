// Stand-in for NGUI: UIButton and UIButtonMessage (NGUI delivers a click as the OnClick message to the clicked object).
using UnityEngine;

public class UIButton : MonoBehaviour {
	// A disabled button's collider is off, so it takes no touches.
	public bool isEnabled {
		get {
			Collider c = collider;
			return enabled && (c == null || c.enabled);
		}
		set {
			Collider c = collider;
			if (c != null)
				c.enabled = value;
			else
				enabled = value;
		}
	}
}

public class UIButtonMessage : MonoBehaviour {
	public GameObject target;
	public string functionName;

	void OnClick() {
		if (!enabled || string.IsNullOrEmpty(functionName))
			return;
		if (target == null)
			target = gameObject;
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
