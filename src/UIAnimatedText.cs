using UnityEngine;

/// <summary>
/// A label showing a number in a format; with Animated.True it counts from the shown value to the new one.
/// </summary>
public class UIAnimatedText : MonoBehaviour {

	public UILabel label;

	string format = "{0}";
	int value, from, to;
	float duration, timeRemain;

	public void SetValue(int _value, string _format, float _duration, Animated _animated) {
		format = _format;
		from = value;
		to = _value;
		duration = _duration;
		timeRemain = _animated == Animated.True ? _duration : 0f;
		if (timeRemain <= 0f)
			Show(to);
	}

	void Update() {
		if (timeRemain <= 0f)
			return;
		timeRemain -= Time.deltaTime;
		Show(timeRemain <= 0f ? to : Mathf.RoundToInt(Mathf.Lerp(from, to, 1f - timeRemain / duration)));
	}

	void Show(int _value) {
		value = _value;
		if (label == null)
			label = GetComponent<UILabel>();
		// an empty format shows a blank label
		label.text = string.Format(format, _value);
	}
}
