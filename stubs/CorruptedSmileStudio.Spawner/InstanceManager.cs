// Stands in for Corrupted Smile Studio Spawner's InstanceManager: spawning through the PoolManager pools.
using UnityEngine;

namespace CorruptedSmileStudio.Spawner {
	public static class InstanceManager {
		/// <summary>Spawns into the named pool, creating the pool (a new GameObject of that name) when it is missing.</summary>
		public static Transform Spawn(Transform _prefab, Vector3 _pos, Quaternion _rot, string _poolName) {
			SpawnPool pool;
			if (!PoolManager.Pools.TryGetValue(_poolName, out pool) || pool == null)
				pool = new GameObject(_poolName).AddComponent<SpawnPool>();
			return pool.Spawn(_prefab, _pos, _rot);
		}

		/// <summary>Despawns through the pool that spawned the instance; an instance from no pool is destroyed.</summary>
		public static void Despawn(Transform _instance) {
			foreach (SpawnPool pool in PoolManager.Pools.Values) {
				if (pool != null && pool.IsSpawned(_instance)) {
					pool.Despawn(_instance);
					return;
				}
			}
			Object.Destroy(_instance.gameObject);
		}
	}
}
