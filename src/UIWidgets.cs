/*
 * Holds arrays of sprites, labels, textures, objects and text widgets for other code to reach.
 */
using UnityEngine;

public class UIWidgets : MonoBehaviour {

	public UISprite[] sprites;
	public UILabel[] labels;
	public UITexture[] textures;
	public GameObject[] objects;
	public UITextMulti[] textMulti;

	void Start () {
	
	}
	
	void Update () {
	
	}
}
