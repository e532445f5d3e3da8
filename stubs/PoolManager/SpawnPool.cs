// Stands in for Path-o-logical PoolManager's SpawnPool: spawns prefab instances under its transform and reuses despawned ones.
using System.Collections.Generic;
using UnityEngine;

public class SpawnPool : MonoBehaviour {
	// Defaults to the GameObject's name.
	public string poolName = "";

	Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>();
	Dictionary<Transform, int> counts = new Dictionary<Transform, int>();
	Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
	HashSet<Transform> spawned = new HashSet<Transform>();

	void Awake() {
		if (string.IsNullOrEmpty(poolName))
			poolName = gameObject.name;
		PoolManager.Pools[poolName] = this;
	}

	void OnDestroy() {
		SpawnPool p;
		if (PoolManager.Pools.TryGetValue(poolName, out p) && ReferenceEquals(p, this))
			PoolManager.Pools.Remove(poolName);
	}

	/// <summary>
	/// A despawned instance of the prefab if there is one, else a new one named prefab name + number
	/// ("Enemy_a01001"). It is placed under the pool, activated, then gets "OnSpawned".
	/// </summary>
	public Transform Spawn(Transform _prefab, Vector3 _pos, Quaternion _rot) {
		Transform inst = null;
		List<Transform> free;
		if (despawned.TryGetValue(_prefab, out free)) {
			while (free.Count > 0 && inst == null) {
				inst = free[free.Count - 1];
				free.RemoveAt(free.Count - 1);
			}
		}
		if (inst == null)
			inst = Create(_prefab, _pos, _rot);
		inst.parent = transform;
		inst.position = _pos;
		inst.rotation = _rot;
		spawned.Add(inst);
		inst.gameObject.SetActive(true);
		inst.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
		return inst;
	}

	/// <summary>Sends "OnDespawned", deactivates the instance and keeps it for the next Spawn of its prefab.</summary>
	public void Despawn(Transform _instance) {
		if (!spawned.Remove(_instance))
			return;
		_instance.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
		_instance.gameObject.SetActive(false);
		Keep(_instance);
	}

	/// <summary>Creates inactive instances until the pool holds _amount of the prefab.</summary>
	public void Preload(Transform _prefab, int _amount) {
		int have;
		counts.TryGetValue(_prefab, out have);
		for (; have < _amount; have++) {
			Transform inst = Create(_prefab, _prefab.position, _prefab.rotation);
			inst.gameObject.SetActive(false);
			inst.parent = transform;
			Keep(inst);
		}
	}

	public bool IsSpawned(Transform _instance) {
		return spawned.Contains(_instance);
	}

	Transform Create(Transform _prefab, Vector3 _pos, Quaternion _rot) {
		Transform inst = (Transform)Instantiate(_prefab, _pos, _rot);
		int n;
		counts.TryGetValue(_prefab, out n);
		counts[_prefab] = ++n;
		inst.name = _prefab.name + n.ToString("000");
		prefabOf[inst] = _prefab;
		return inst;
	}

	void Keep(Transform _instance) {
		Transform prefab = prefabOf[_instance];
		if (!despawned.ContainsKey(prefab))
			despawned[prefab] = new List<Transform>();
		despawned[prefab].Add(_instance);
	}
}
