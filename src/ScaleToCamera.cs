/*
 * Scales the object uniformly by its distance to the main camera, moving linearly from scaleTo at
 * cameraDistanceTo to scaleFrom at cameraDistanceFrom.
 */
using UnityEngine;

public class ScaleToCamera : MonoBehaviour {
	public float scaleFrom = 0.035f;
	public float scaleTo = 0.01f;
	public float cameraDistanceFrom = 10;
	public float cameraDistanceTo = 1;
	
	float m;
	float c;	// y = mx + c
	
	void Start () {
		m = (scaleFrom - scaleTo) / (cameraDistanceFrom - cameraDistanceTo);
		c = -m * cameraDistanceTo + scaleTo;
	}
	
	// Update is called once per frame
	void Update () {
		if (Camera.main != null) {
			
			float d = Vector3.Distance(Camera.main.transform.position, transform.position);
			// Clamping keeps the scale between the two end values, so at 0.5 units it stays 0.01.
			d = Mathf.Clamp(d, cameraDistanceTo, cameraDistanceFrom);
			
			float s = m * d + c;
			transform.localScale = Vector3.one * s;
		}
	}
}
