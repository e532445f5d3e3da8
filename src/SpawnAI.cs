using UnityEngine;
using CorruptedSmileStudio.Spawner;

/// <summary>
/// On pooled objects (npcs, bullets, trails, effects): gives each spawn an id and sends the object
/// back to its pool on "Remove", "RemoveAsync" or "DespawnNow".
/// </summary>
public class SpawnAI : MonoBehaviour {
	static int nextId;
	int id;
	bool removed;

	void OnSpawned() {
		// a removal still pending from the last use must not end this one
		CancelInvoke();
		id = ++nextId;
		removed = false;
	}

	public int GetId() {
		return id;
	}

	public void Remove() {
		if (removed) return;
		removed = true;
		CancelInvoke();
		InstanceManager.Despawn(transform);
	}

	public void RemoveAsync(float _delay) {
		Invoke("Remove", _delay);
	}

	void DespawnNow() {
		Remove();
	}
}
