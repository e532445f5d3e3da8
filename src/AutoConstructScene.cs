/*
 * Builds a level from a tab-separated text asset under "Data/" named after sceneRootName. In play
 * mode, Start derives that name from the current stage and calls LoadScene. LoadScene creates an
 * empty root and points the child AssignPrespawner at it. It then reads rows: type 0 creates a
 * group that later rows attach to, type 1 instantiates a prefab under the latest group, and type 2
 * creates a spawner under this object. Afterwards it links certain point triggers to nearby
 * spawners, static-batches the root while keeping animated objects out of the batch, and installs
 * a single far lightmap.
 */
using UnityEngine;
using System.Collections;
using System.IO;

[ExecuteInEditMode]
public class AutoConstructScene : GameObjectPro {

	public GameObject sceneRoot;
	public int lightMapIndex;
	public bool loadNow;
	/// <summary>
	/// Used as given in the editor; Start overwrites it in play mode.
	/// </summary>
	public string sceneRootName = "_B01_04_BG";
	
	void Start(){
		if (Application.isPlaying){
			// Stage 3 gives "_B01_04_BG". Stage 100 gives "_E01_01_BG", because the second branch
			// subtracts 99.
			if (SavedData.Instance.currentStage < 100){
				sceneRootName = string.Format("_B01_{0:00}_BG", SavedData.Instance.currentStage+1);
			} else {
				sceneRootName = string.Format("_E01_{0:00}_BG", SavedData.Instance.currentStage-99);
			}
			LoadScene();
		}
	}
	
	public void LoadScene(){				
		TextAsset textAsset = null;
		StringReader scenereader = null;
		
		string line;
		string objectName = string.Format ("Data/{0}", sceneRootName);
		char[] delimitChars = { '\t' };
		// data sheet
		//  0 		1		2	3		4	5	6		7	8		9	10
		// type		name	px	py		pz	rx	ry		rz	sx		sy	sz
		string[] data;
		
		Hashtable hashAssignMultiSpawner = new Hashtable();
		Hashtable hashRoute = new Hashtable();
		
		GameObject sceneRootInstance = new GameObject(sceneRootName);
		sceneRootInstance.transform.position = Vector3.zero;

		// An AssignPrespawner must exist among this object's children. Its root is set before any
		// row is read, so its later scan covers this new scene.
		AssignPrespawner assignPrespawner = GetComponentInChildren<AssignPrespawner>();
		assignPrespawner.checkAnimatorRoot = sceneRootInstance;

		// With Constant.useAssetBundle set, the text comes from the "Resources" bundle; otherwise
		// it comes from Resources.
		if (Constant.useAssetBundle) {
			AssetBundle bundle = AssetBundleTracker.Instance.Get("Resources");
			textAsset = (TextAsset)bundle.Load(objectName, typeof(TextAsset));
		} else {	
			textAsset = (TextAsset)Resources.Load(objectName, typeof(TextAsset));
		}
		
		// Check valid or not
		if (textAsset != null) {
			scenereader = new StringReader (textAsset.text);
		}
	
		if (scenereader == null)
		{
			Debug.Log(objectName + " not found or not readable");
		}
		else
		{
			// default parent
			Transform currentParent = null;
			// Every line must begin with a numeric type field, and each row's number fields must
			// parse, or int.Parse or float.Parse throws.
			while((line = scenereader.ReadLine()) != null)
			{
			    data = line.Split(delimitChars);
				{
					int type = int.Parse(data[0]);
					// default parent
					if (type == 0){
						GameObject defaultParent = new GameObject();
						defaultParent.name = data[1];
						defaultParent.transform.parent = sceneRootInstance.transform;
						defaultParent.transform.localPosition = new Vector3(float.Parse(data[2]), float.Parse(data[3]), float.Parse(data[4]));
						defaultParent.transform.localRotation = Quaternion.Euler(new Vector3(float.Parse(data[5]), float.Parse(data[6]), float.Parse(data[7])));
						defaultParent.transform.localScale = new Vector3(float.Parse(data[8]), float.Parse(data[9]), float.Parse(data[10]));
						currentParent = defaultParent.transform;
						
						// Lets type 2 rows find their zone by the name in data[1]; if two groups
						// share a name, the later one is used.
						hashRoute[defaultParent.name] = defaultParent.transform;
					} else if (type == 1){
						// debug -- print prefab name
						Debug.Log (data[1]);
						// load from folder
						InstantiateObject(data[1], currentParent, 
							new Vector3(float.Parse(data[2]), float.Parse(data[3]), float.Parse(data[4])), 
							new Vector3(float.Parse(data[5]), float.Parse(data[6]), float.Parse(data[7])), 
							new Vector3(float.Parse(data[8]), float.Parse(data[9]), float.Parse(data[10])));
					} else if (type == 2){
						// create my own spawn object
						GameObject spawner = new GameObject();
						// Type 2 fields are: data[2] id, data[3] spawnID (also used as the name
						// suffix), data[4] bossBattle, data[5] to data[20] sixteen boss route
						// values, data[21] a prespawn count n, then n ids. With n = 2, the ids are
						// in fields 22 and 23.
						spawner.tag = "Spawner";
						spawner.name = "Spawner_"+data[3];					
						// Spawners sit under this object rather than the scene root, so the
						// point-trigger scan and static batching below never reach them.
						spawner.transform.parent = this.transform;
						MultiSpawner spawnerInstance = spawner.AddComponent<MultiSpawner>();
						
						AssignMultiSpawner assignMultiSpawner = spawner.AddComponent<AssignMultiSpawner>();
						
						// data[1] is parent zone name. 
						spawnerInstance.id = int.Parse(data[2]);
						spawnerInstance.spawnID = int.Parse(data[3]);				
						assignMultiSpawner.zoneToAssign = (Transform)hashRoute[data[1]];
						spawnerInstance.bossBattle = bool.Parse(data[4]);
						// Runs after zoneToAssign is set; the boss routes and prespawn ids are
						// filled only after this call.
						assignMultiSpawner.UpdateHelper(0, true);
						// Keyed by spawner name, so rows repeating a spawnID leave only the last
						// spawner for trigger linking.
						hashAssignMultiSpawner[spawner.name] = assignMultiSpawner;

						spawnerInstance.belongToBossRoute = new int[16];
						for (int i = 0; i < spawnerInstance.belongToBossRoute.Length; i ++){
							spawnerInstance.belongToBossRoute[i] = int.Parse(data[5+i]);
						}

						// pre-spawn
						int preSpawnCount = int.Parse(data[5+16]);
						spawnerInstance.prespawnNpcI = new int[preSpawnCount];
						if (preSpawnCount > 0){
							for (int i = 0; i < preSpawnCount; i ++){
								spawnerInstance.prespawnNpcI[i] = int.Parse(data[5+16+1+i]);
							}
						}

						// Play mode loads by Resources-relative path; the editor loads by full
						// asset path with extension.
						if (Application.isPlaying){
							string prefabPath = "02_NPCs/Enemy_a07_p";
							spawnerInstance.treasureBoxPrefab =  GameObjectPro.Load(prefabPath).transform;
							prefabPath = "02_NPCs/Enemy_a08_p";
							spawnerInstance.hostageTreasureBoxPrefab = GameObjectPro.Load(prefabPath).transform;
						} else {
							string prefabPath = "Assets/Resources/02_NPCs/Enemy_a07_p.prefab";
							spawnerInstance.treasureBoxPrefab =  (Transform)Resources.LoadAssetAtPath(prefabPath, typeof(Transform));
							prefabPath = "Assets/Resources/02_NPCs/Enemy_a08_p.prefab";
							spawnerInstance.hostageTreasureBoxPrefab =  (Transform)Resources.LoadAssetAtPath(prefabPath, typeof(Transform));
						}
					}
				}
			}
			
			// try to identify each Achieve Spawner only ( Achieve Spawner = Visit Spawner = Rest for a while )
			PointTrigger[] pointTrigger = sceneRootInstance.GetComponentsInChildren<PointTrigger>();
			for (int i = 0; i < pointTrigger.Length; i ++){
				// A trigger links to a spawner whose zone x lies strictly between trigger x minus
				// 20 and trigger x plus 5. A trigger at 100 matches zones between 80 and 105, and
				// if several match, the last one enumerated wins.
				if ((pointTrigger[i].message == "StopRunNStartSpawn") || (pointTrigger[i].message == "ShowMissionUI" )){
					foreach(DictionaryEntry j in hashAssignMultiSpawner) {
						AssignMultiSpawner _assignMultiSpawner = (AssignMultiSpawner)j.Value;	
						if (_assignMultiSpawner.zoneToAssign != null) {
							if (pointTrigger[i].transform.position.x - _assignMultiSpawner.zoneToAssign.position.x < 20) {
								if (pointTrigger[i].transform.position.x + 5 > _assignMultiSpawner.zoneToAssign.position.x){   // left end only
									pointTrigger[i].targetToMessage = _assignMultiSpawner.transform;
								}
							}
						}
					}
				}
			}
			
			// Animated objects are detached before StaticBatchingUtility.Combine so they are not
			// merged into static batches, then reattached at their saved local position.
			Animation[] animations = sceneRootInstance.GetComponentsInChildren<Animation>();
			Transform[] animationsParent = new Transform[animations.Length];
			Vector3[] animationPos = new Vector3[animations.Length];
			for (int i = 0; i < animations.Length; i ++){
				if (animations[i].gameObject.transform.parent != null){
					animationPos[i] = animations[i].gameObject.transform.localPosition;
					animationsParent[i] = animations[i].gameObject.transform.parent;
					animations[i].gameObject.transform.parent = null;
				}
			}
			StaticBatchingUtility.Combine(sceneRootInstance);
			for (int i = 0; i < animations.Length; i ++){
				if (animationsParent[i] != null){
					animations[i].gameObject.transform.parent = animationsParent[i];
					animations[i].gameObject.transform.localPosition = animationPos[i];
				}
			}
			
			// release asset from resource
			Resources.UnloadAsset(textAsset);
		}		
		
		// Play mode picks the lightmap through the stage's entry in Constant.lightMapIndexes,
		// while the editor uses the lightMapIndex field; in both cases the lightmaps are replaced
		// with a one-entry array holding only a far map.
		if (Application.isPlaying){
			LightmapData[] lightmaps = new LightmapData[1];
			lightmaps[0] = new LightmapData();
			lightmaps[0].lightmapNear = null;
			lightmaps[0].lightmapFar = LoadTexture(Constant.lightMaps[Constant.lightMapIndexes[SavedData.Instance.currentStage]]);
			LightmapSettings.lightmaps = lightmaps;
		} else {
			LightmapData[] lightmaps = new LightmapData[1];
			lightmaps[0] = new LightmapData();
			lightmaps[0].lightmapNear = null;
			lightmaps[0].lightmapFar = LoadTexture(Constant.lightMaps[lightMapIndex]);
			LightmapSettings.lightmaps = lightmaps;
		}
	}
}
