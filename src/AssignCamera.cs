/*
 * Places the players, their start triggers and the pipe objects at the first camera zone once the
 * game reports it has loaded. It also gives the follow camera one offset pair per zone. In the
 * editor, outside play mode, ticking autoAssignment fills the players, cameras and lookAts arrays
 * from tagged scene objects sorted by descending x. It also fills the zone list of a
 * DisplayOptimizer on the same object. Assign relies on those arrays being filled beforehand, with
 * cameras and lookAts at least as long as players.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AssignCamera : MonoBehaviour {

	public string playerTag = "Player1";
	[HideInInspector]
	public string playerPositionTag = "PlayerPosition";
	[HideInInspector]
	public string cameraPositionTag = "CameraPosition";
	[HideInInspector]
	public string cameraTargetPositionTag = "CameraTargetPosition";
	public string startTag = "PositionTrigger0";
	public string aiTag = "Player2";
	public string aiStartTag = "PositionTrigger1";

	public string[] pipeTags = new string[] {"Pipe1", "Pipe2"};

	public Vector3 startOffset = new Vector3(0, 0, -3);

	public bool autoAssignment;
	public Transform[] players;
	public Transform[] cameras;
	public Transform[] lookAts;
	public int startAt;
	public bool disablePlayer2;

	private DisplayOptimizer displayOptimizer;

	/// <summary>
	/// Last placed positions of the tagged player (index 0) and the AI (index 1). Pipe i is put
	/// above entry i, and an entry keeps its previous value, zero at first, when its object is not
	/// found.
	/// </summary>
	private Vector3[] playerPos = new Vector3[] {Vector3.zero, Vector3.zero};

	void OnEnable() {
		GameController.onLoaded += Assign;
	}

	void OnDisable() {
		GameController.onLoaded -= Assign;
	}

	void Assign() {
		startAt = 0;
		if(Camera.main != null) {
			FollowCamera _fc = Camera.main.transform.parent.GetComponent<FollowCamera>();
			_fc.offset = new Vector3[players.Length];
			_fc.lookAtOffset = new Vector3[players.Length];

			// Each zone i gets camera and look-at offsets measured from its own player marker, so
			// the three arrays must match by index after sorting.
			for(int _i = 0; _i < players.Length; ++_i) {
				_fc.offset[_i] = cameras[_i].position - players[_i].position;
				_fc.lookAtOffset[_i] = lookAts[_i].position - players[_i].position;
			}

			_fc.ChangeCamera(startAt);
			GameObject _go = GameObject.FindGameObjectWithTag(playerTag);
			GameObject _startObj = GameObject.FindGameObjectWithTag(startTag);
			GameObject _aiObj = GameObject.FindGameObjectWithTag(aiTag);
			GameObject _aiStartTagObj = GameObject.FindGameObjectWithTag(aiStartTag);
			// This is the gap between the two start triggers, which the AI keeps from the player.
			// For example, triggers at (0,0,0) and (2,0,0), a marker at (10,0,5) and a startOffset
			// of (0,0,-3) put the player at (10,0,2) and the AI at (12,0,2).
			Vector3 _posOffset = (_aiStartTagObj != null && _startObj != null) ? _aiStartTagObj.transform.position - _startObj.transform.position : Vector3.zero;

			if(_go != null) {
				_go.transform.position = players[startAt].position + startOffset;
				_go.GetComponent<PlayerController>().RecordPositionOri();
				playerPos[0] = _go.transform.position;
			}

			if(_startObj != null) {
				_startObj.transform.position = players[startAt].position + startOffset;
			}

			if(_aiObj != null) {
				_aiObj.transform.position = players[startAt].position + startOffset + _posOffset;
				_aiObj.GetComponent<PlayerController>().RecordPositionOri();
				playerPos[1] = _aiObj.transform.position;
			}

			if(_aiStartTagObj != null) {
				_aiStartTagObj.transform.position = players[startAt].position + startOffset + _posOffset;
			}

			for(int _i = 0; _i < pipeTags.Length; ++_i) {
				GameObject _current = GameObject.FindGameObjectWithTag(pipeTags[_i]);
				if(_current != null) {
					_current.transform.position = playerPos[_i] + new Vector3(0, 6, 0);
				}
			}
		}
	}

	void Update() {
		if(Application.isPlaying) {
			return;
		}
		// This is a one-shot action: UpdateHelper clears autoAssignment after it runs.
		if(autoAssignment) {
			UpdateHelper();
		}
	}

	public void UpdateHelper() {
		GameObject[] _goArray = GameObject.FindGameObjectsWithTag(playerPositionTag);
		AssignArray(_goArray, ref players);
		SortArray(ref players);

		_goArray = GameObject.FindGameObjectsWithTag(cameraPositionTag);
		AssignArray(_goArray, ref cameras);
		SortArray(ref cameras);

		_goArray = GameObject.FindGameObjectsWithTag(cameraTargetPositionTag);
		AssignArray(_goArray, ref lookAts);
		SortArray(ref lookAts);

		autoAssignment = false;

		displayOptimizer = GetComponent<DisplayOptimizer>();
		if(displayOptimizer != null) {
			displayOptimizer.zones = GameObject.FindGameObjectsWithTag("Zone");
			SortArray(ref displayOptimizer.zones);
		}
	}

	private void AssignArray(GameObject[] _in, ref Transform[] _out) {
		_out = new Transform[_in.Length];
		for(int _i = 0; _i < _in.Length; ++_i) {
			_out[_i] = _in[_i].transform;
		}
	}

	private void SortArray(ref GameObject[] _array) {
		for(int _i = 0; _i < _array.Length; ++_i) {
			for(int _j = _i+1; _j < _array.Length; ++_j) {
				if(_array[_i].transform.position.x < _array[_j].transform.position.x) {
					GameObject _temp = _array[_i];
					_array[_i] = _array[_j];
					_array[_j] = _temp;
				}
			}
		}
	}

	/// <summary>
	/// Swap sort into descending x. The x values 1, 3, 2 become 3, 1, 2 after the first pass and 3,
	/// 2, 1 after the second.
	/// </summary>
	private void SortArray(ref Transform[] _array) {
		for(int _i = 0; _i < _array.Length; ++_i) {
			for(int _j = _i+1; _j < _array.Length; ++_j) {
				if(_array[_i].position.x < _array[_j].position.x) {
					Transform _temp = _array[_i];
					_array[_i] = _array[_j];
					_array[_j] = _temp;
				}
			}
		}
	}
}
