// Stand-in for NGUI: UIToggle, a checkbox that runs its onChange delegates when its value changes.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour {
	// The toggle whose onChange is running.
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mValue;

	public bool value {
		get { return mValue; }
		set {
			if (mValue == value)
				return;
			mValue = value;
			UIToggle prev = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = prev;
		}
	}

	void OnClick() {
		if (enabled)
			value = !value;
	}
}
