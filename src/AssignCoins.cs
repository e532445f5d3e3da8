/*
 * Spawns coins at tagged marker objects when the game reports it has loaded. Markers are collected
 * and ordered by position, then a per-stage table decides which marker indices get a coin. With
 * assignOnLoad, the stage is read from saved data and the markers are gathered at load. Otherwise,
 * the markers and flags set in the editor are used.
 */
using UnityEngine;
using CorruptedSmileStudio.Spawner;

[ExecuteInEditMode]
public class AssignCoins : GameObjectPro {

	public int stageId;

	public bool assignOnLoad;
	public bool assignNow;

	public GameObject[] markers;
	public bool[] withCoin;

	private bool coinAdded;

	/// <summary>
	/// assignOnLoad must keep the same value while the component is enabled, so that OnDisable
	/// removes the handler it added.
	/// </summary>
	void OnEnable() {
		if(assignOnLoad) {
			GameController.onLoaded += AssignNAddCoins;
		} else {
			GameController.onLoaded += AddCoins;
		}
	}

	void OnDisable() {
		if(assignOnLoad) {
			GameController.onLoaded -= AssignNAddCoins;
		} else {
			GameController.onLoaded -= AddCoins;
		}
	}

	void Start () {
	}

	void Update() {
		if(Application.isPlaying) {
			return;
		}

		if(!assignNow) {
			return;
		}
		assignNow = false;

		AssignHelper();
	}

	public void AssignHelper()  {
		markers = GameObject.FindGameObjectsWithTag("CoinMark");

		SortMarkers();
		AssignSpawnFlag();
	}

	private void AssignSpawnFlag() {
		withCoin = new bool[markers.Length];

		// A stage id beyond the table leaves every flag false, so no coin spawns.
		if(stageId >= Constant.spawnerCoins.Length) {
			return;
		}

		for(int _i = 0; _i < Constant.spawnerCoins[stageId].Length && _i < withCoin.Length; ++_i) {
			withCoin[_i] = (Constant.spawnerCoins[stageId][_i] > 0);
		}
	}

	/// <summary>
	/// Orders by descending x, and by descending y where x is equal, so each index of the stage
	/// table maps to a fixed marker.
	/// </summary>
	private void SortMarkers() {
		for(int _i = 0; _i < markers.Length; ++_i) {
			for(int _j = _i+1; _j < markers.Length; ++_j) {
				if (markers[_i].transform.position.x < markers[_j].transform.position.x) {
					GameObject _temp = markers[_i];
					markers[_i] = markers[_j];
					markers[_j] = _temp;
				} else if (markers[_i].transform.position.x == markers[_j].transform.position.x) {
					if (markers[_i].transform.position.y < markers[_j].transform.position.y) {
						GameObject _temp = markers[_i];
						markers[_i] = markers[_j];
						markers[_j] = _temp;
					}
				}
			}
		}
	}

	private void AddCoins() {
		// This guard makes a repeated load event spawn coins only once per component.
		if(coinAdded) {
			return;
		}
		coinAdded = true;

		GameObject _goCoin = null;
		if(SavedData.stageIsEvent && SavedData.eventIsRun) {
			_goCoin = GameObjectPro.Load(Constant.eventCollectItems[SavedData.eventCostumeId]);
		} else {
			_goCoin = GameObjectPro.Load("06_Props/Coin_a01/coin_for_trap_p");
		}

		for(int _i = 0; _i < markers.Length; ++_i) {
			if(withCoin[_i]) {
				Transform _tr = InstanceManager.Spawn(_goCoin.transform, markers[_i].transform.position, Quaternion.identity, "SpawnedEnemy");

				if(_tr != null) {
					PlayerUpdate _pu = _tr.GetComponent<PlayerUpdate>();
					if(_pu != null) {
						_pu.data = Constant.coinsForTreasureBoxPerStage[stageId];
					}
				}
			}
		}
	}

	private void AssignNAddCoins() {
		stageId = SavedData.Instance.currentStage;
		AssignHelper();
		AddCoins();
	}
}
