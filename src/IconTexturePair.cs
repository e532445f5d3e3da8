/*
 * Serializable pairing of icon paths with GameObjects, a storeTexture flag and a shader name; the
 * default constructor gives empty arrays, false and Unlit/Texture.
 */
using UnityEngine;
using System;

[System.Serializable]
public class IconTexturePair {
	public string[] iconPaths;
	public GameObject[] textureObjects;
	public bool storeTexture;
	public string shader;
	
	public IconTexturePair(string[] _iconPath, GameObject[] _textureObjects, bool _storeTexture, string _shader) {
		iconPaths = _iconPath;
		textureObjects = _textureObjects;
		storeTexture = _storeTexture;
		shader = _shader;
	}
	
	public IconTexturePair() {
		iconPaths = new String[0];
		textureObjects = new GameObject[0];
		storeTexture = false;
		shader = "Unlit/Texture";
	}
}
