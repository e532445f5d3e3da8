using UnityEngine;

/// <summary>
/// Keeps the level's breakables (objectsOnStart, with the prefab of each) and puts fresh copies
/// back where they stood when the level restarts. Entries past the found ones are null.
/// </summary>
public class BreakableManager : MonoBehaviour {
	public Transform[] objectsOnStart = new Transform[0];
	public Transform[] prefabs = new Transform[0];
	Transform[] parents;
	Vector3[] positions;
	Quaternion[] rotations;

	void OnEnable() {
		GameController.onRestart += OnRestart;
	}

	void OnDisable() {
		GameController.onRestart -= OnRestart;
	}

	public void Init() {
		int n = objectsOnStart.Length;
		parents = new Transform[n];
		positions = new Vector3[n];
		rotations = new Quaternion[n];
		for (int i = 0; i < n; i++) {
			if (objectsOnStart[i] == null) continue;
			parents[i] = objectsOnStart[i].parent;
			positions[i] = objectsOnStart[i].position;
			rotations[i] = objectsOnStart[i].rotation;
		}
	}

	void OnRestart() {
		for (int i = 0; parents != null && i < parents.Length; i++) {
			if (prefabs[i] == null) continue;
			if (objectsOnStart[i] != null) Destroy(objectsOnStart[i].gameObject);
			objectsOnStart[i] = (Transform)Instantiate(prefabs[i], positions[i], rotations[i]);
			objectsOnStart[i].parent = parents[i];
		}
	}
}
