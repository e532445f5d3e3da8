using UnityEngine;

/// <summary>
/// A suit model's silhouette (locked) and plain materials, for the costume screen.
/// </summary>
public class Materials : MonoBehaviour {
	public Material[] materialBlack;
	public Material[] materialPlain;
}
