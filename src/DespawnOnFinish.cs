/*
 * Sends DespawnNow to this object whenever onSpawnerFinish fires while enabled; the int argument
 * is ignored.
 */
using UnityEngine;

public class DespawnOnFinish : MonoBehaviour {
	void OnEnable() {
		PlayerController.onSpawnerFinish += OnSpanwerFinish;
	}
		
	void OnDisable() {
		PlayerController.onSpawnerFinish -= OnSpanwerFinish;
	}
	
	void OnSpanwerFinish(int _dummy) {
		
		SendMessage("DespawnNow");
	}
}
