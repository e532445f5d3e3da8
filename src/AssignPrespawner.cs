/*
 * Builds the lists of prefabs to pre-instantiate for a level, and registers the level's breakable
 * objects. UpdateHelper first matches each scene object tagged "Breakable" to a prefab of the same
 * name in breakableFolder, fills the BreakableManager on this object and calls its Init. It then
 * works out, for each MultiSpawner under this object's parent, what that spawner can need: its
 * enemies, their effects and their bullets. Across spawners it keeps the largest count for each
 * prefab name, capped at countMax, and writes the result into this object's PreSpawner. While the
 * component is enabled, OnLoaded reruns the whole build on each level load if assignOnLoad is set.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class AssignPrespawner : GameObjectPro {
	public MultiSpawner[] spawners;
	public GameObject checkAnimatorRoot;
	Animator[] animators;

	/// <summary>
	/// When true, every GameController.onLoaded first swaps breakableFolder for the current stage's
	/// folder and then rebuilds both lists.
	/// </summary>
	public bool assignOnLoad;
	public bool assignNow;

	// Breakable folder
	public string breakableFolder = "Assets/Resources/06_Props/Props (Breakable Theme D)/";

	/// <summary>
	/// Cap that CountPrefab applies to every tally, so no prefab name ends up with more than 10
	/// prespawned copies.
	/// </summary>
	int countMax = 10;
	/// <summary>
	/// Start resets this to 0, and UpdateHelper sets it to the number of spawners found only as its
	/// last step, so a reader sees 0 until a build has completed.
	/// </summary>
	static public int spawnerCount = 0;


	/// <summary>
	/// The event is static, so pairing this subscribe with the unsubscribe in OnDisable stops a
	/// disabled or destroyed component from still being called on load.
	/// </summary>
	void  OnEnable (){
		GameController.onLoaded += OnLoaded;
	}
	
	void OnDisable () {
		GameController.onLoaded -= OnLoaded;
	}

	void  Start (){
		spawnerCount = 0;
	}

	/// <summary>
	/// Needs checkAnimatorRoot, a parent transform, and a PreSpawner and a BreakableManager on this
	/// object; with no checkAnimatorRoot it returns without changing anything.
	/// </summary>
	public void UpdateHelper(){
		Debug.Log ("AssignPreSpawner:: UpdateHelper");
		if (checkAnimatorRoot == null) {
			return;
		}

		Debug.Log ("AssignPreSpawner:: UpdateHelper2");

		// get animator array
		animators = checkAnimatorRoot.GetComponentsInChildren<Animator>();

		// for breakable
		Hashtable hash = new Hashtable();
		// Both tables are keyed by prefab name. hash holds the Transform and hashCountMax holds
		// the largest per-spawner count, so two different prefabs with the same name share one
		// entry.
		Hashtable hashCountMax = new Hashtable();

		// for spawners
		spawners = transform.parent.GetComponentsInChildren<MultiSpawner>();
		
		// prespawn
		PreSpawner preSpawner = this.GetComponent<PreSpawner>();
		
		// breakable
		BreakableManager breakableManager = this.GetComponent<BreakableManager>();
		
		// breakable items
		GameObject[] breakableObjects = GameObject.FindGameObjectsWithTag("Breakable");
		// Both arrays are sized for every tagged object, but only the first breakableObjectMax
		// slots are filled; a scene object with no matching prefab leaves a null slot at the end.
		breakableManager.objectsOnStart = new Transform[breakableObjects.Length];
		breakableManager.prefabs = new Transform[breakableObjects.Length];
		
		// can not use breakableObjects.len because there may be not breakable prefab
		int breakableObjectMax = 0;
		for (int i = 0; i < breakableObjects.Length; i ++) {
			Transform objectPrefab = null;
			if (!Application.isPlaying) {
				// In the editor the full asset path with extension is used; for example
				// "Crate(Clone)" becomes breakableFolder + "Crate.prefab". Stripping "(Clone)"
				// maps instantiated copies back to their prefab.
				string objectName = breakableFolder + breakableObjects[i].name.Replace("(Clone)", string.Empty) + ".prefab";
				objectPrefab = (Transform)Resources.LoadAssetAtPath(objectName, typeof(Transform));
			}
			else {
				// In play mode the path is made relative to Resources and has no extension.
				string objectName = breakableFolder.Replace("Assets/Resources/", string.Empty) + breakableObjects[i].name.Replace("(Clone)", string.Empty);
				Debug.Log(objectName);
				objectPrefab = GameObjectPro.Load(objectName).transform;
			}
			// is the object is "not found" in breakableFolder, ignore it
			if (objectPrefab != null) {
				breakableManager.objectsOnStart[breakableObjectMax] = breakableObjects[i].transform;
				breakableManager.prefabs[breakableObjectMax] = objectPrefab;
				breakableObjectMax ++;
			}
		}
		// assign breakable manager
		breakableManager.Init ();

		// Each spawner gets a fresh tally, and CalculateCountMax merges it by maximum rather than
		// by sum. If spawner A needs 3 of a bullet and spawner B needs 7, 7 copies are prespawned.
		for (int i = 0; i < spawners.Length; i ++) {
			Hashtable _hashCount = new Hashtable ();
			if (spawners[i].enemyPrefabs != null) {	
				// prefab only
				for (int n = 0; n < spawners[i].enemyPrefabs.Length; n++){
					if (spawners[i].enemyPrefabs[n] != null){
						CountPrefabArray(spawners[i].enemyPrefabs[n], ref hash, ref _hashCount);
					}
				}
			}
			CountPrefabArray(spawners[i].prespawnPrefabs, ref hash, ref _hashCount);
			CalculateCountMax (ref _hashCount, ref hashCountMax);
		}
		ColliderType[] colliderType = checkAnimatorRoot.GetComponentsInChildren<ColliderType>();
		for (int i = 0; i < colliderType.Length; i ++) {
			// count +1 because this only emit once. Do not need to prespawn 10
			if (colliderType[i].effectPrefab != null){
				// These go straight into hashCountMax, adding 1 per ColliderType to the merged
				// maximum, still capped at countMax.
				CountPrefab(colliderType[i].effectPrefab, 1, ref hash, ref hashCountMax);
			}
		}

		preSpawner.prefabList = new Transform[hash.Count];
		preSpawner.prefabCount = new int[hash.Count];
		
		int count = 0;
		// Every key in hash is also in hashCountMax, because each per-spawner tally is merged and
		// ColliderType writes both tables. Hashtable order is unspecified, but writing both arrays
		// at the same index keeps each prefab paired with its count.
		foreach(DictionaryEntry i in hash) {
			Transform prefab =(Transform) i.Value;	
			preSpawner.prefabList[count] = prefab;
			preSpawner.prefabCount[count] = (int)hashCountMax[i.Key];
			
			count ++;
		}
		spawnerCount = spawners.Length;
	}

	/// <summary>
	/// Copies in names not seen before, and raises a stored count only when this spawner needs
	/// more.
	/// </summary>
	void CalculateCountMax (ref Hashtable _hashCount, ref Hashtable _hashCountMax){
		foreach(DictionaryEntry i in _hashCount) {
			int count = (int)i.Value;
			if (_hashCountMax.ContainsKey(i.Key)){
				if (count > (int)_hashCountMax[i.Key]){
					_hashCountMax[i.Key] = count;
				}
			} else {
				_hashCountMax[i.Key] = count;
			}
		}
	}

	/// <summary>
	/// Each prefab counts once. A prefab with an Npc also adds one of each kill, special,
	/// target-circle, mission and spirit effect, and with a gun adds both bullet prefabs and their
	/// effects, ammo times each.
	/// </summary>
	void CountPrefabArray (Transform[] prefabArray, ref Hashtable _hash, ref Hashtable _hashCount){
		// no need to prespawn
		if (prefabArray == null){
			return;
		}
		for (int n = 0; n < prefabArray.Length; n ++){
			Transform prefab = prefabArray[n];
			
			CountPrefab(prefab, 1, ref _hash, ref _hashCount);
			// resource for one enemy
			Npc enemy = prefab.GetComponent<Npc>();
			if (enemy != null){
				// kill effect
				// effect normal/fly * RT left/right
				CountPrefab(enemy.killEffectPrefabs[0], 1, ref _hash, ref _hashCount);
				CountPrefab(enemy.killEffectPrefabs[1], 1, ref _hash, ref _hashCount);
				CountPrefab(enemy.killEffectFlyingPrefabs[0], 1, ref _hash, ref _hashCount);
				CountPrefab(enemy.killEffectFlyingPrefabs[1], 1, ref _hash, ref _hashCount);
				if (enemy.specialEffectPrefab != null){
					CountPrefab(enemy.specialEffectPrefab, 1, ref _hash, ref _hashCount);
				}
				
				// Only the first two entries are counted, and only when the array has at least
				// two.
				if (enemy.targetCirclePrefabs != null && enemy.targetCirclePrefabs.Length >= 2) {
					CountPrefab(enemy.targetCirclePrefabs[0], 1, ref _hash, ref _hashCount);
					CountPrefab(enemy.targetCirclePrefabs[1], 1, ref _hash, ref _hashCount);
				}
				if (enemy.missionEffectPrefabs != null && enemy.missionEffectPrefabs.Length >= 2) {
					CountPrefab(enemy.missionEffectPrefabs[0], 1, ref _hash, ref _hashCount);
					CountPrefab(enemy.missionEffectPrefabs[1], 1, ref _hash, ref _hashCount);
				}
				
				if (enemy.spiritEffectPrefab != null) {
					CountPrefab(enemy.spiritEffectPrefab, 1, ref _hash, ref _hashCount);
				}
				
				if (enemy.gun != null){
					// enemy bullets
					CountPrefab(enemy.gun.bullet.transform, enemy.ammo, ref _hash, ref _hashCount);
					Bullet bullet = enemy.gun.bullet.GetComponent<Bullet>();
					if (bullet != null){
						CountPrefab(bullet.effectPrefab, enemy.ammo, ref _hash, ref _hashCount);
						CountPrefab(bullet.effectObstaclePrefab, enemy.ammo, ref _hash, ref _hashCount);
					}
					
					CountPrefab(enemy.gun.bulletWontHit.transform, enemy.ammo, ref _hash, ref _hashCount);
					bullet = enemy.gun.bulletWontHit.GetComponent<Bullet>();
					if (bullet != null){
						CountPrefab(bullet.effectPrefab, enemy.ammo, ref _hash, ref _hashCount);
						CountPrefab(bullet.effectObstaclePrefab, enemy.ammo, ref _hash, ref _hashCount);
					}
				}
			}
		}
	}

	/// <summary>
	/// If this tally already has the name, _count is added up to countMax. Otherwise the Transform
	/// is stored in _hash, replacing any stored by an earlier spawner, and the count starts at
	/// min(countMax, _count).
	/// </summary>
	void CountPrefab (Transform _prefab, int _count, ref Hashtable _hash, ref Hashtable _hashCount)
	{
		if (_hashCount.ContainsKey(_prefab.name)) {
			_hashCount[_prefab.name] = Mathf.Min (countMax, (int)_hashCount[_prefab.name] + _count);
		} else {
			_hash[_prefab.name] = _prefab;
			_hashCount[_prefab.name] = Mathf.Min (countMax, _count);
		}
	}

	void OnLoaded(){
		if (assignOnLoad) {
			// The folder is chosen through the stage's lightmap index, so stages that share an
			// index share a breakable folder.
			breakableFolder = Constant.breakableFolders [Constant.lightMapIndexes [SavedData.Instance.currentStage]];
			Debug.Log ("AssignPrespawner again");
			UpdateHelper ();
		}
	}
}
