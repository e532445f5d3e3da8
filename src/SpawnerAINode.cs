/*
 * Plain data record for one spawned NPC: its type, its idle and shooting positions, and four
 * timing values named for steps between shooting phases. It has no behaviour of its own.
 */
using UnityEngine;

public class SpawnerAINode {

	public int npcType;
	public Vector3 idlePosition;
	public Vector3 shootingPosition;
	
	public float timeShootStartToShooting;
	public float timeShootStartToShootingFromIdle;
	public float timeShootStartToShootingFromShootStart;
	public float timeBetweenShootingToShooting;
	
	/// <summary>
	/// Sets every field to zero, the same values C# would assign by default.
	/// </summary>
	public SpawnerAINode() {
		npcType = 0;
		idlePosition = Vector3.zero;
		shootingPosition = Vector3.zero;
		timeShootStartToShooting = 0;
		timeShootStartToShootingFromIdle = 0;
		timeShootStartToShootingFromShootStart = 0;
		timeBetweenShootingToShooting = 0;
	}
	
	/// <summary>
	/// Copies each argument into its field unchanged. Negative or unordered times are not checked.
	/// </summary>
	public SpawnerAINode(int _npcType, Vector3 _idlePosition, Vector3 _shootingPosition, float _timeShootStartToShooting, float _timeShootStartToShootingFromIdle, float _timeShootStartToShootingFromShootStart, float _timeBetweenShootingToShooting) {
		npcType = _npcType;
		idlePosition = _idlePosition;
		shootingPosition = _shootingPosition;
		timeShootStartToShooting = _timeShootStartToShooting;
		timeShootStartToShootingFromIdle = _timeShootStartToShootingFromIdle;
		timeShootStartToShootingFromShootStart = _timeShootStartToShootingFromShootStart;
		timeBetweenShootingToShooting = _timeBetweenShootingToShooting;
	}
}
