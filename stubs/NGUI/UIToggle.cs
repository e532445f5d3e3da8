// Stand-in for NGUI: UIToggle, a checkbox that runs its onChange delegates when its value changes.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour {
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mValue;

	public bool value {
		get { return mValue; }
		set {
			if (mValue == value)
				return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}

	void OnClick() {
		if (enabled)
			value = !value;
	}
}
