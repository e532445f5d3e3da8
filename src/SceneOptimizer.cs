using UnityEngine;
using System.Collections;

public class SceneOptimizer : MonoBehaviour {

	public AssignTriggers assignTriggers;
	public Transform player;
	public Transform player2;
	public int nextToAppear;
	public int nextToDisappear;
	public int nextToAppear2;
	public float appearRadius = 20;
	public string playerTag = "Player1";
	public string player2Tag = string.Empty;
	
	void OnEnable () {
		GameController.onLoaded += Assign;
		GameController.onRestart += OnRestart;
	}
	
	void OnDisable () {
		GameController.onLoaded -= Assign;
		GameController.onRestart -= OnRestart;
	}
	
	void Assign () {
		GameObject p = GameObject.FindWithTag(playerTag);
		if (p != null) {
			player = p.GetComponent<Transform>();
		}
		
		if (player2Tag != string.Empty) {
			// Throws if no object carries player2Tag, since the find result is used without a null
			// check.
			player2 = GameObject.FindWithTag(player2Tag).GetComponent<Transform>();
		}
		
		StartCoroutine(Restart());
	}
	
	/// <summary>
	/// Every trap is enabled for one physics step so it can receive Restart, then disabled again;
	/// Update then walks from the first trap again and re-enables the ones near a player.
	/// </summary>
	IEnumerator Restart () {
		// Waits before resetting the traps and the indices.
		yield return new WaitForSeconds(1.5f);
		
		for (int i=0; i<assignTriggers.traps.Length; i++) {
			assignTriggers.traps[i].gameObject.SetActive(true);
			assignTriggers.traps[i].gameObject.BroadcastMessage("Restart", SendMessageOptions.DontRequireReceiver);
			yield return new WaitForFixedUpdate();
			assignTriggers.traps[i].gameObject.SetActive(false);
		}
		// Reset only now: a trap that Update turned on during the loop was turned off again by it.
		nextToAppear = 0;
		nextToDisappear = 0;
		nextToAppear2 = 0;
	}
	
	void OnRestart () {
		StartCoroutine(Restart());
	}
		
	// Use this for initialization
	void Start () {
	}
	
	void Update () {
		if (player == null) {
			return;
		}
		
		// Traps are walked in array order by x, so the list must be sorted left to right; only one
		// trap changes per frame per index.
		if (player.position.x - assignTriggers.traps[nextToAppear].position.x < appearRadius) {
			assignTriggers.traps[nextToAppear].gameObject.SetActive(true);
			// Index stops at the last trap, so that trap is re-enabled every frame once reached
			// instead of running past the array.
			nextToAppear = Mathf.Min(nextToAppear+1, assignTriggers.traps.Length-1);
		}
		
		if (assignTriggers.traps[nextToDisappear].position.x - player.position.x > appearRadius) {	// disable only when player is far enough from these triggers
			// A trap the first player has left stays on while the second player is still within
			// range.
			if (player2 == null || (assignTriggers.traps[nextToDisappear].position.x - player2.position.x > appearRadius)) {
				assignTriggers.traps[nextToDisappear].gameObject.SetActive(false);
				nextToDisappear = Mathf.Min(nextToDisappear+1, assignTriggers.traps.Length-1);
			}
		}
		
		if (player2 == null) {
			return;
		}

		if (player2.position.x - assignTriggers.traps[nextToAppear2].position.x < appearRadius) {
			assignTriggers.traps[nextToAppear2].gameObject.SetActive(true);
			nextToAppear2 = Mathf.Min(nextToAppear2+1, assignTriggers.traps.Length-1);
		}
	}

}
