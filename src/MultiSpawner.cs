using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CorruptedSmileStudio.Spawner;

/// <summary>
/// One battle of the run, filled by AssignMultiSpawner from the zone's tagged objects and the
/// Constant tables. Its PointTriggers send "ShowMissionUI" and "StopRunNStartSpawn" with the
/// runner's index: the first runner to stop wins the run, then the enemy sequences spawn at the
/// spawn points (again once all are gone) until a runner's mission items reach missionCount;
/// that runner wins the spawner and the run goes on, or the level ends after the last spawner.
/// </summary>
public class MultiSpawner : MonoBehaviour {
	public static event System.Action<int, PlayerData, int> onPreSpawn;
	public static event System.Action<int, Vector3> onPrepareBattle;
	// spawner id, player id (1 human, 2 AI), mission type, mission count
	public static event System.Action<int, int, PlayerData, int> onSpawn;
	public static event System.Action<int, PlayerData, int> onAIPlayerReached;
	static List<MultiSpawner> spawners = new List<MultiSpawner>();

	public int id;
	public int spawnID;
	public bool bossBattle;
	public int[] belongToBossRoute;
	public Transform treasureBoxPrefab;
	public Transform hostageTreasureBoxPrefab;

	public Transform[] dummyForNpc;
	public Transform[] dummyP2ForNpc;
	public Transform[] spawnLocations = new Transform[0];
	public Transform[] spawnStartPoints;
	public PathSetting[] pathSetting;
	public int totalSpawnPoints;
	// sized for the paths of a zone before AssignMultiSpawner reads their names
	public AttackDirection[] attackDirections = new AttackDirection[16];
	public bool[] choosen;
	public float[] showUpTime;
	public float[] hidingTime;
	public Transform[] playerPositions;
	public Transform[] treasurePosition;
	public MoveDirection[] treasureDirection;
	public Transform[] prespawnNpcs;
	public Transform[] prespawnPrefabs;
	public int[] prespawnNpcI;
	public int[] prespawnNpcIds;
	public int[] prespawnBubbles;
	public int[] prespawnBubbleIcons;
	public Transform[] hostagePoints;
	public Transform[] bulletPath;
	public Transform[] bulletPathPlayer2;
	public Switch trapSwitch;
	public float turnOnSwitchafterTime;

	public PlayerData missionType;
	public int missionCount = 1;
	public int[] missionCountBound = new int[2];

	// per player position (5 slots): delay before each spawn, its path and enemy
	public float[][] delaySequences;
	public int[][] pathSequences;
	public int[][] enemySequences;
	public Transform[][] enemyPrefabs;
	public int[][] spawnTriggers;
	public int[][] spawnCounts;

	public float angleAdjustmentHori;
	public float angleAdjustmentVert;
	public float xAdjustment;
	public float yAdjustment;
	public float zAdjustment;
	// most npcs of this spawner alive at once (0: no limit)
	public int maxSpawnAllowed;
	public int[] maxSpawnAllowedInTrap;
	public int enemyKilledToTriggerHostage;
	public int enemyKilledToFreeHostage;
	public float coinDropRate;
	public int treasureBoxAppearAfterNKilled;
	public float treasureCreateChance;
	public float hpFactorForNpc = 1;
	public float attackFactorForNpc = 1;
	// hit/miss sequence of the npcs on path 0 to 15
	public bool[] hitRandomSequence0, hitRandomSequence1, hitRandomSequence2, hitRandomSequence3;
	public bool[] hitRandomSequence4, hitRandomSequence5, hitRandomSequence6, hitRandomSequence7;
	public bool[] hitRandomSequence8, hitRandomSequence9, hitRandomSequence10, hitRandomSequence11;
	public bool[] hitRandomSequence12, hitRandomSequence13, hitRandomSequence14, hitRandomSequence15;

	public float timeToRunOn = 2f;
	// 0 waiting, 1 mission shown, 2 battle, 3 finished
	int phase;
	// npcs of this spawner killed in this battle
	int killed;

	void OnEnable() {
		spawners.Add(this);
		PlayerController.onItemObtained += OnItemObtained;
		GameController.onRestart += OnRestart;
		Npc.onKill += OnKill;
	}

	void OnDisable() {
		spawners.Remove(this);
		PlayerController.onItemObtained -= OnItemObtained;
		GameController.onRestart -= OnRestart;
		Npc.onKill -= OnKill;
	}

	void ShowMissionUI() {
		if (phase > 0) return;
		phase = 1;
		GameController.currentMission = missionType;
		if (GameController.instance != null) {
			GameController.instance.missionType = missionType;
			GameController.instance.missionCount = missionCount;
		}
		if (onPreSpawn != null) onPreSpawn(id, missionType, missionCount);
		// the zone's placed npcs listed in prespawnNpcI come out of the pool as this tier's
		// prefabs in their place, and wait there for the battle
		for (int i = 0; prespawnNpcI != null && i < prespawnNpcI.Length; i++) {
			Transform at = prespawnNpcs[prespawnNpcI[i]];
			Npc n = Place(prespawnPrefabs[prespawnNpcI[i]], at.position, at.rotation, prespawnNpcI[i]);
			at.gameObject.SetActive(false);
			n.Reset();
			n.AIInit();
		}
	}

	void StopRunNStartSpawn(int _player) {
		PlayerController p = PlayerController.player[_player];
		if (phase > 2 || p == null) return;
		ShowMissionUI();
		p.missionItems = 0;
		p.spawnerId = id;
		p.RunTo(playerPositions != null && playerPositions.Length > 0 ? playerPositions[0].position : transform.position);
		if (phase == 1) {
			phase = 2;
			PlayerController.missionObtained = 0;
			PlayerController.RunFinish(_player);
			if (onPrepareBattle != null) onPrepareBattle(id, p.transform.position);
			FollowCamera fc = (FollowCamera)FindObjectOfType(typeof(FollowCamera));
			if (fc != null) fc.FineTuneCamera(angleAdjustmentHori, angleAdjustmentVert, xAdjustment, yAdjustment, zAdjustment);
			if (trapSwitch != null) trapSwitch.Invoke("OnPress", turnOnSwitchafterTime);
			killed = 0;
			// the prespawned npcs open fire at once
			foreach (Npc npc in Npc.activeNpcs.Values) {
				if (npc.spawnerId == id) npc.SendMessage("PreSpawnNpcAttackNow");
			}
			StartCoroutine(Spawn());
		}
		if (_player == 1 && onAIPlayerReached != null) onAIPlayerReached(id, missionType, missionCount);
		if (onSpawn != null) onSpawn(id, _player + 1, missionType, missionCount);
	}

	IEnumerator Spawn() {
		bool spawned = true;
		while (spawned && delaySequences != null) {
			spawned = false;
			for (int s = 0; s < delaySequences.Length; s++) {
				for (int j = 0; delaySequences[s] != null && j < delaySequences[s].Length; j++) {
					yield return new WaitForSeconds(delaySequences[s][j]);
					while (maxSpawnAllowed > 0 && Alive() >= maxSpawnAllowed) yield return null;
					SpawnNpc(enemyPrefabs[s][j], pathSequences[s][j], j);
					// the first npc of the waves is out: the npcs may fire
					if (!spawned && GameController.instance != null) GameController.instance.StartAction();
					spawned = true;
				}
			}
			// the waves start over once all are gone, until the mission is done
			while (Alive() > 0) yield return null;
		}
	}

	int Alive() {
		int n = 0;
		foreach (Npc npc in Npc.activeNpcs.Values) {
			// a hostage waits for the kills that free it
			if (npc.spawnerId == id && !npc.isHostage) n++;
		}
		return n;
	}

	void SpawnNpc(Transform _prefab, int _path, int _index) {
		Transform path = spawnLocations[_path];
		Transform start = spawnStartPoints != null && spawnStartPoints[_path] != null ? spawnStartPoints[_path] : path;
		Npc n = Place(_prefab, start.position, path.rotation, _index);
		n.locationIndex = _path;
		n.attackDirection = attackDirections[_path];
		if (showUpTime != null && showUpTime.Length > 0) n.showUpTime = showUpTime[_path % showUpTime.Length];
		if (hidingTime != null && hidingTime.Length > 0) n.hidingTime = hidingTime[_path % hidingTime.Length];
		bool[][] hits = { hitRandomSequence0, hitRandomSequence1, hitRandomSequence2, hitRandomSequence3,
			hitRandomSequence4, hitRandomSequence5, hitRandomSequence6, hitRandomSequence7,
			hitRandomSequence8, hitRandomSequence9, hitRandomSequence10, hitRandomSequence11,
			hitRandomSequence12, hitRandomSequence13, hitRandomSequence14, hitRandomSequence15 };
		if (hits[_path % 16] != null && hits[_path % 16].Length > 0) n.hitRandomSequence = hits[_path % 16];
		if (pathSetting != null && pathSetting[_path] != null) {
			n.escapePath = pathSetting[_path].escapePath;
			n.willBeAffectedBy = pathSetting[_path].willBeAffectedBy;
		}
		n.Reset();
		n.AIInit();
		// the path's cutscene carries the npc along its curve
		Cutscene cutscene = path.GetComponentInChildren<Cutscene>();
		NpcEvent npcEvent = path.GetComponentInChildren<NpcEvent>();
		if (cutscene != null && npcEvent != null) {
			npcEvent.npc = n.transform;
			n.npcEvent = npcEvent;
			cutscene.Stop();
			cutscene.Play();
		}
	}

	// an npc of this spawner from the pool, with the spawner's factors, misses and bullet paths
	Npc Place(Transform _prefab, Vector3 _pos, Quaternion _rot, int _index) {
		Npc n = InstanceManager.Spawn(_prefab, _pos, _rot, "SpawnedEnemy").GetComponent<Npc>();
		n.spawnerId = id;
		n.npcIndex = _index;
		n.dummy = new Transform[][] { dummyForNpc, dummyP2ForNpc };
		n.hpFactor = hpFactorForNpc;
		n.attackFactor = attackFactorForNpc;
		n.coinDropRate = coinDropRate;
		n.bulletPath = bulletPath;
		n.bulletPathPlayer2 = bulletPathPlayer2;
		if (GameController.instance != null) n.uiComboHit = GameController.instance.uiComboHits;
		return n;
	}

	// After treasureBoxAppearAfterNKilled kills a treasure box may come out at one of the
	// treasure points, running to that point's side; after enemyKilledToTriggerHostage kills a
	// hostage comes out at a hostage point.
	void OnKill(int _spawnerId, int _location, int _hitIndex) {
		if (phase != 2 || _spawnerId != id) return;
		killed++;
		if (killed == treasureBoxAppearAfterNKilled && treasureBoxPrefab != null && treasurePosition.Length > 0 && Random.value <= treasureCreateChance) {
			int i = Random.Range(0, treasurePosition.Length);
			Npc box = Place(treasureBoxPrefab, treasurePosition[i].position, treasurePosition[i].rotation, i);
			box.moveDirection = treasureDirection[i % treasureDirection.Length];
			box.Reset();
		}
		if (killed == enemyKilledToTriggerHostage && hostageTreasureBoxPrefab != null && hostagePoints.Length > 0) StartCoroutine(Hostage());
	}

	// A frame later, once the kill that brings it is counted on the combo, so that the hostage
	// is freed after enemyKilledToFreeHostage kills more.
	IEnumerator Hostage() {
		yield return null;
		int i = Random.Range(0, hostagePoints.Length);
		Npc n = Place(hostageTreasureBoxPrefab, hostagePoints[i].position, hostagePoints[i].rotation, i);
		n.killCountWhenSpawn = n.uiComboHit[0].killedCount;
		n.npcKilledToFreeHostage = enemyKilledToFreeHostage;
		n.Reset();
	}

	void OnItemObtained(int _player, int _obtained, int _missionCount) {
		if (phase != 2 || _obtained < _missionCount) return;
		phase = 3;
		StopAllCoroutines();
		PlayerController.SpawnerFinish(_player);
		if (spawners.TrueForAll(s => s.phase == 3)) {
			if (GameController.instance != null) GameController.instance.LevelFinish();
		} else {
			foreach (PlayerController p in PlayerController.player) {
				if (p != null) p.Invoke("Run", timeToRunOn);
			}
		}
	}

	void OnRestart() {
		StopAllCoroutines();
		phase = 0;
		foreach (Npc npc in new ArrayList(Npc.activeNpcs.Values)) {
			if (npc.spawnerId == id) npc.SendMessage("Remove", SendMessageOptions.DontRequireReceiver);
		}
	}
}
