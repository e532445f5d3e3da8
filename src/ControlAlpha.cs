/*
 * Fades alpha from fromAlpha to toAlpha over duration. On the NGUI path it acts on every UIWidget
 * found under the object in Start; otherwise it sets the renderer material's _alpha float. FadeIn,
 * FadeOut and Fade set the endpoints and reset timeRemain, and Update counts timeRemain down and
 * interpolates while it stays positive.
 */
using UnityEngine;

public class ControlAlpha : MonoBehaviour {
	public float timeRemain = 0;
	public float duration = 1;
	public float toAlpha = 1;
	public float fromAlpha = 1;
	
	public bool isNgui = false;
	/// <summary>
	/// Replaced in Start when isNgui is set; the renderer path never reads it.
	/// </summary>
	private UIWidget[] widgets = new UIWidget[1];
	// Use this for initialization
	void Start () {
		if (isNgui) {
			widgets = GetComponentsInChildren<UIWidget>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (timeRemain > 0) {
			timeRemain -= Time.deltaTime;
			// Example: duration 2 with 0.5 s remaining gives progress 0.75. On the last frame
			// timeRemain can go negative, giving progress above 1, and Lerp clamps that to
			// toAlpha.
			float progress = 1-(timeRemain/duration);
			float newAlpha = Mathf.Lerp(fromAlpha, toAlpha, progress);
			if (isNgui) {
				for (int i=0; i<widgets.Length; ++i) {
					widgets[i].color = new Color(
						widgets[i].color.r, widgets[i].color.g, widgets[i].color.b, newAlpha); 
				}
			}
			else {
				if (renderer.material.HasProperty("_alpha")) {
					renderer.material.SetFloat("_alpha", newAlpha);
				}
			}
		}
	}
	
	public void FadeIn() {
		if (isNgui) {
			for (int i=0; i<widgets.Length; ++i) {
				// fromAlpha ends up as the last widget's alpha, and all widgets then fade from
				// that value.
				fromAlpha = widgets[i].color.a;
			}
			toAlpha = 1;
			timeRemain = duration;
		}
		else {
			if (renderer.material.HasProperty("_alpha")) {
				fromAlpha = renderer.material.GetFloat("_alpha");
			}
			else {
				fromAlpha = 0;
			}
			toAlpha = 1;
			timeRemain = duration;
		}
	}
	
	public void FadeOut() {
		if (isNgui) {
			for (int i=0; i<widgets.Length; ++i) {
				fromAlpha = widgets[i].color.a;
			}
			toAlpha = 0;
			timeRemain = duration;
		}
		else {
			if (renderer.material.HasProperty("_alpha")) {
				fromAlpha = renderer.material.GetFloat("_alpha");
			}
			else {
				fromAlpha = 1;
			}
			toAlpha = 0;
			timeRemain = duration;
		}
	}
	
	/// <summary>
	/// Always reads the renderer material, even when isNgui is set. _duration replaces duration,
	/// which Update divides by.
	/// </summary>
	public void Fade(float _to, float _duration) {
		if (renderer.material.HasProperty("_alpha")) {
			fromAlpha = renderer.material.GetFloat("_alpha");
		}
		else {
			fromAlpha = 1;
		}
		toAlpha = _to;
		timeRemain = _duration;
		duration = _duration;
	}
}
