using UnityEngine;

/// <summary>
/// A point on the run: when a runner's x passes it (runners move toward decreasing x), sends
/// message with the runner's index (0 human, 1 AI) to targetToMessage, e.g. "StopRunNStartSpawn"
/// to a spawner. A runner moved back behind it (restart) re-arms it.
/// </summary>
public class PointTrigger : MonoBehaviour {
	public string message;
	public Transform targetToMessage;
	bool[] passed = new bool[2];

	void Update() {
		for (int i = 0; i < passed.Length; i++) {
			PlayerController p = PlayerController.player[i];
			if (p == null) continue;
			bool now = p.transform.position.x <= transform.position.x;
			if (now && !passed[i] && targetToMessage != null) {
				targetToMessage.SendMessage(message, i);
			}
			passed[i] = now;
		}
	}
}
