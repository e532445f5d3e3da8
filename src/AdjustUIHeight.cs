/*
 * Sets the UIRoot's manual height once at start from the screen's height-to-width ratio: 640 for
 * ratios in 0.55–0.57 or 0.65–0.68 (e.g. 640/960 ≈ 0.667), otherwise 768.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AdjustUIHeight : MonoBehaviour {
	public UIRoot uiRoot;
	// Use this for initialization
	void Start () {
		if(uiRoot == null) {
			uiRoot = GetComponent<UIRoot>();
		}

		AdjustHelper();
	}
	
	void AdjustHelper() {
		if(uiRoot != null) {
			float ratio = (float)Screen.height/(float)Screen.width;
			if( (ratio <= 0.68f && ratio >= 0.65f) || (ratio <= 0.57f && ratio >= 0.55f) ) {
				uiRoot.manualHeight = 640;
			}
			else {
				uiRoot.manualHeight = 768;
			}
		}
	}
}
