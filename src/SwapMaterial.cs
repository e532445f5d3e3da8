using UnityEngine;

/// <summary>
/// An effect that shows whose it is: material 0 for the human, 1 for the AI.
/// </summary>
public class SwapMaterial : MonoBehaviour {
	public Material[] materials;

	public void ChangeMaterial(int _index) {
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			r.material = materials[_index];
		}
	}
}
