using UnityEngine;

/// <summary>
/// Keeps a widget over a world object: the target's screen point under the world camera, placed through
/// the UI camera, plus offset in UI units.
/// </summary>
public class UIFollowObject : MonoBehaviour {

	public Transform target;
	public Vector3 offset;
	public Camera worldCamera;
	public Camera uiCamera;

	// Moves the widget under the UI camera (the UI anchor), keeping its local scale.
	public void FindAnchorAsParent() {
		FindCameras();
		Vector3 s = transform.localScale;
		transform.parent = uiCamera.transform;
		transform.localScale = s;
	}

	void LateUpdate() {
		if (target == null)
			return;
		FindCameras();
		float z = transform.localPosition.z;
		Vector3 p = worldCamera.WorldToScreenPoint(target.position);
		transform.position = uiCamera.ScreenToWorldPoint(new Vector3(p.x, p.y, 0f));
		Vector3 l = transform.localPosition + offset;
		l.z = z;
		transform.localPosition = l;
	}

	void FindCameras() {
		if (worldCamera == null)
			worldCamera = Camera.main;
		if (uiCamera == null)
			uiCamera = GameObject.FindWithTag("UICamera").camera;
	}
}
