using UnityEngine;

/// <summary>
/// A label showing Language.Get(key), shown again when the language switches; SetValue shows a text as it is.
/// </summary>
public class UITextMulti : MonoBehaviour {

	public UILabel label;
	public string key;

	void OnEnable() {
		LanguageSetting.languageSwitched += Refresh;
		Refresh();
	}

	void OnDisable() {
		LanguageSetting.languageSwitched -= Refresh;
	}

	public void SetKey(string _key) {
		key = _key;
		Refresh();
	}

	public void SetValue(string _text) {
		key = null;
		Label().text = _text;
	}

	void Refresh() {
		if (key != null)
			Label().text = key == "" ? "" : Language.Get(key);
	}

	UILabel Label() {
		if (label == null)
			label = GetComponent<UILabel>();
		return label;
	}
}
