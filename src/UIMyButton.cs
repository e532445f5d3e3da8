using UnityEngine;

/// <summary>
/// The widgets of a stage or costume button, which the menus set.
/// </summary>
public class UIMyButton : MonoBehaviour {

	public UISprite[] sprites;
	public UILabel[] labels;
	public GameObject[] effects;
}
