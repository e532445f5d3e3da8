using UnityEngine;
using System.Collections;

/// <summary>
/// The enemy timings learned in this run, one node per spawner and slot (location * 100 + npc index).
/// </summary>
public class AIData {
	public static AIData Instance = new AIData();

	Hashtable nodes = new Hashtable();

	// null when nothing was learned for the slot yet
	public SpawnerAINode Get(int _spawnerId, int _key) {
		return (SpawnerAINode)nodes[_spawnerId + ":" + _key];
	}

	// Keeps the latest timings of the slot.
	public SpawnerAINode Add(int _spawnerId, int _key, int _npcType, Vector3 _idlePosition, Vector3 _shootingPosition, float _timeShootStartToShooting, float _timeShootStartToShootingFromIdle, float _timeShootStartToShootingFromShootStart, float _timeBetweenShootingToShooting) {
		SpawnerAINode node = new SpawnerAINode(_npcType, _idlePosition, _shootingPosition, _timeShootStartToShooting, _timeShootStartToShootingFromIdle, _timeShootStartToShootingFromShootStart, _timeBetweenShootingToShooting);
		nodes[_spawnerId + ":" + _key] = node;
		return node;
	}
}
