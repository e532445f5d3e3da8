/*
 * Sends message with param to messageReceiver once, on the first frame this object's x reaches the
 * target's x. target is looked up by tag when onLoaded fires, and onRestart clears triggered so it
 * can fire again.
 */
using UnityEngine;

public class DistanceTrigger : MonoBehaviour {
	public UnityEngine.GameObject messageReceiver;
	public string message = string.Empty;
	
	public Transform target;
	public string targetTag = "Player1";
	
	public bool triggered;
	public int param;
	
	void OnEnable() {
		GameController.onLoaded += Assign;
		GameController.onRestart += Restart;
	}
			
	void OnDisable() {
		GameController.onLoaded -= Assign;
		GameController.onRestart -= Restart;
	}
	
	void Assign() {
		if (targetTag != string.Empty) {
			GameObject _target = GameObject.FindWithTag(targetTag);
			if (_target != null) {
				target = _target.transform;
			}
		}
	}
	
	public void Restart() {
		triggered = false;
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		if (target == null) {
			return;
		}
		
		if (!triggered) {
			// Only the x axis is compared, so y and z positions play no part.
			if (transform.position.x >= target.position.x) {
				Debug.Log(Time.time);
				triggered = true;
				messageReceiver.SendMessage(message, param);
			}
		}
	}
}
