using UnityEngine;

/// <summary>
/// A badge showing the count kept in PlayerPrefs under key (e.g. "message_count"); hidden at 0.
/// </summary>
public class UICount : MonoBehaviour {

	public string key;
	public UILabel label;

	void Start() {
		UpdateLabel();
	}

	public void UpdateLabel() {
		int count = PlayerPrefs.GetInt(key, 0);
		label.text = count.ToString();
		gameObject.SetActive(count > 0);
	}
}
