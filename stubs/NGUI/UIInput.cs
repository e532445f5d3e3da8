// Stand-in for NGUI: UIInput, a text field whose value is shown by its label.
using UnityEngine;

public class UIInput : MonoBehaviour {
	public UILabel label;
	string mValue = "";

	// The label holds what was typed, so text and label.text stay the same.
	public string text {
		get { return label != null ? label.text : mValue; }
		set {
			mValue = value;
			if (label != null)
				label.text = value;
		}
	}
}
