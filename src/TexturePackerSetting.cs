/*
 * Stores a single texture-name string on a GameObject for other code to read.
 */
using UnityEngine;

public class TexturePackerSetting : MonoBehaviour
{
	public string textureNameOri;
}
