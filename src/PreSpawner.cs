using UnityEngine;

/// <summary>
/// Fills the pool with prefabCount[i] instances of prefabList[i] (lists set by AssignPrespawner)
/// once the level has loaded, so the battle spawns without creating objects.
/// </summary>
public class PreSpawner : MonoBehaviour {
	public Transform[] prefabList = new Transform[0];
	public int[] prefabCount = new int[0];
	public string poolName = "SpawnedEnemy";

	void OnEnable() {
		GameController.onPostLoaded += Prespawn;
	}

	void OnDisable() {
		GameController.onPostLoaded -= Prespawn;
	}

	void Prespawn() {
		SpawnPool pool;
		if (!PoolManager.Pools.TryGetValue(poolName, out pool) || pool == null) {
			pool = new GameObject(poolName).AddComponent<SpawnPool>();
		}
		for (int i = 0; i < prefabList.Length; i++) {
			pool.Preload(prefabList[i], prefabCount[i]);
		}
	}
}
