using UnityEngine;

/// <summary>
/// A dialog: title, texts, labels and sprites the caller fills, and buttons whose message the caller may set.
/// </summary>
public class UIMessageBox : MonoBehaviour {

	public UITextMulti guiTitle;
	public UITextMulti[] guiTextMulti;
	public UILabel[] guiLabels;
	public UISprite[] sprites;
	public UIButtonMessage[] buttons;
	public string closeAnimation;
	public float closeTime;

	// Plays the closing clip, then hides the box.
	void AnimateAndInactive() {
		if (animation != null && !string.IsNullOrEmpty(closeAnimation))
			animation.Play(closeAnimation);
		Invoke("Inactive", closeTime);
	}

	void Inactive() {
		gameObject.SetActive(false);
	}
}
