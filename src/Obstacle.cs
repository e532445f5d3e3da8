/*
 * Replaces this object's tag with the given string when called.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour {
	public void SetTag (string _tag)
	{
		tag = _tag;
	}
}
