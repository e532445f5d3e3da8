/*
 * Editor-only batch tool for props under this object, run from Update outside play mode through
 * three one-shot flags. The material pass gives each renderer whose name matches
 * materialFromName[k] the material loaded from materialToName[k]. The prefab pass replaces each
 * transform named prefabFromName[k] with an instance of the prefab at prefabToName[k], keeping
 * parent, pose and scale and adding prefabPositionOffset[k]. The static pass marks the whole
 * hierarchy static, then clears the flag for the subtrees of objects named in nonStaticName.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AssignMaterial : GameObjectPro {
	public string[] materialFromName = new string[] {"pp_fence_04a_p", "pp_floor_08a_p"};
	public string[] materialToName = new string[] {"06_Props/_Material/_v2/mtl_theme_D01_dif", "06_Props/_Material/_v2/mtl_theme_D01_dif"};

	public string[] prefabFromName = new string[] {"Particle System"};
	public string[] prefabToName = new string[] {"05_Effects/_Effects_Shared/Effect fire 01"};
	public Vector3[] prefabPositionOffset = new Vector3[] {new Vector3(0, 0, 0.7f), Vector3.zero};

	public Material[] materialTo;

	public Transform[] prefabTo;

	public bool assignMaterial;
	public bool assignPrefab;
	public bool assignStatic;

	/// <summary>
	/// Object names whose whole subtree stays non-static, matched exactly.
	/// </summary>
	public string[] nonStaticName = new string[] {
		"Paths", "Prespawned Enemies", "TreasureSpawnPoints", "Props_Breakable", 
		"Treasurebox_a01_p", 
		"Enemy_a01_p", "Enemy_a01a_p", "Enemy_a01b_p", "Enemy_a01c_p", "Enemy_a01d_p", "Enemy_a01e_p", "Enemy_a01f_p", 
		"Enemy_a02a_p", "Enemy_a02b_p", "Enemy_a02c_p", "Enemy_a02d_p", "Enemy_a02e_p", "Enemy_a02f_p",
		"Enemy_a03a_p", "Enemy_a03b_p", 
		"Enemy_a04a_p", "Enemy_a04b_p", "Enemy_a04c_p", "Enemy_a04d_p", "Enemy_a04e_p", "Enemy_a04f_p", 
		"Enemy_a05a_p", "Enemy_a05b_p", "Enemy_a05c_p", "Enemy_a05d_p", "Enemy_a05e_p", "Enemy_a05f_p",
		"Enemy_a06a_p", "Enemy_a06b_p", "Enemy_a06c_p", "Enemy_a06d_p", 
		"Enemy_a07_p",
		"Captain_a01a_p", "Captain_a01b_p", "Captain_a01c_p", "Captain_a01d_p", 
		"Captain_a02a_p", "Captain_a02b_p", "Captain_a02c_p", "Captain_a02d_p", 
		"Captain_a03a_p", "Captain_a03b_p",
		"Captain_a04a_p", "Captain_a04b_p", "Captain_a04c_p",
		"Captain_a05a_p", "Captain_a04d_p", "Captain_a05b_p", "Captain_a05c_p", "Captain_a05d_p",
		"Captain_a06a_p", "Captain_a06b_p", "Captain_a06c_p", "Captain_a06d_p",
		"Effect fire 01",
			"pp_fenceopen_01b_p", "pp_trigger_01a_p",  "pp_trigger_01b_p", 
			"pp_floortrap_01a_cover1_p",
		"Effect fire 02", 
		"pp_t3_clock_01a_p", "Lava_l01c_p", "pp_t2_gear_02a_p", "pp_t2_fenceopen_01a_p", 
		"pp_t2_ball_01a_p", "fire_scale_v01a"
	};

	void Start () {
	}

	public void AssignMaterialHelper() {
		if(assignMaterial) {
			assignMaterial = false;
			materialTo = new Material[materialToName.Length];
			for(int _i = 0; _i < materialTo.Length; ++_i) {
				materialTo[_i] = GameObjectPro.LoadMaterial(materialToName[_i]);
			}

			Renderer[] _r = GetComponentsInChildren<Renderer>();
			for(int _j = 0; _j < _r.Length; ++_j) {
				bool _found = false;
				for(int _k = 0; _k < materialFromName.Length; ++_k) {
					if(_r[_j].name == materialFromName[_k]) {
						Debug.Log(_r[_j].sharedMaterial.name);
						_r[_j].material	= materialTo[_k];
						_found = true;
						break;
					}
				}
			}
		}
	}

	public void AssignPrefabHelper() {
		if(assignPrefab) {
			assignPrefab = false;

			prefabTo = new Transform[prefabToName.Length];
			for(int _i = 0; _i < prefabTo.Length; ++_i) {
				GameObject _go = GameObjectPro.Load(prefabToName[_i]);
				prefabTo[_i] = _go.transform;
			}

			Transform[] _t = GetComponentsInChildren<Transform>();
			for(int _j = 0; _j < _t.Length; ++_j) {
				// Destroying a matched object also destroys its children, whose entries later in
				// this array then compare equal to null and are skipped. The new instances are not
				// in the array, so they are never replaced again.
				if(_t[_j] == null) {
					continue;
				}
				for(int _k = 0; _k < prefabFromName.Length; ++_k) {
					if(_t[_j].name == prefabFromName[_k]) {
						Debug.Log(_t[_j].name);
						Transform _tr = Instantiate(prefabTo[_k], _t[_j].position, _t[_j].rotation) as Transform;
						_tr.parent = _t[_j].parent;
						_tr.localScale = _t[_j].localScale;
						_tr.localPosition += prefabPositionOffset[_k];
						// Instantiate appends (Clone) to the name. Removing it gives the new
						// object the prefab's own name.
						_tr.name = _tr.name.Replace("(Clone)",string.Empty);
						DestroyImmediate(_t[_j].gameObject);
						break;
					}
				}
			}
		}
	}

	public void AssignStaticHelper() {
		if(assignStatic) {
			assignStatic = false;

			// GetComponentsInChildren includes this object itself, so it is marked static too.
			Transform[] _t = GetComponentsInChildren<Transform>();
			for(int _j = 0; _j < _t.Length; ++_j) {
				_t[_j].gameObject.isStatic = true;
			}

			// This runs after everything is marked static, so a matched subtree ends up non-static
			// wherever it sits. A name found anywhere turns that object and all its descendants
			// non-static.
			for(int _i = 0; _i < _t.Length; ++_i) {
				for(int _j = 0; _j < nonStaticName.Length; ++_j) {
					if(_t[_i].name == nonStaticName[_j]) {
						Debug.Log(_t[_i].name);
						object[] _children = _t[_i].GetComponentsInChildren(typeof(Transform));
						for(int _k = 0; _k < _children.Length; ++_k) {
							Transform _tr = _children[_k] as Transform;
							_tr.gameObject.isStatic = false;
						}
						break;
					}
				}
			}
		}
	}

	void Update () {
		if(Application.isPlaying){
			return;
		}

		// Each helper returns at once unless its flag is set, and then clears the flag, so each
		// pass runs once per tick of its checkbox.
		AssignMaterialHelper();
		AssignPrefabHelper();
		AssignStaticHelper();
	}
}
