using UnityEngine;

/// <summary>
/// On a trap of the run: the human runner touching it is a hit ("OnHurt" to the runner and the
/// trap); passing its x untouched scores the pass.
/// </summary>
public class PositionTrigger : MonoBehaviour {
	public static event System.Action<Transform> onTriggerPassed;
	public static event System.Action onTriggerHitted;
	bool passed, hitted;

	void Update() {
		PlayerController p = PlayerController.player[0];
		if (p == null) return;
		bool now = p.transform.position.x <= transform.position.x;
		if (now && !passed && !hitted && onTriggerPassed != null) {
			onTriggerPassed(transform);
		}
		// re-armed once the runner is back behind it
		if (passed && !now) hitted = false;
		passed = now;
	}

	void OnTriggerEnter(Collider _other) {
		PlayerController p = PlayerController.player[0];
		if (hitted || p == null || _other.tag != p.tag) return;
		hitted = true;
		p.SendMessage("OnHurt", SendMessageOptions.DontRequireReceiver);
		SendMessage("OnHurt", SendMessageOptions.DontRequireReceiver);
		if (onTriggerHitted != null) onTriggerHitted();
	}
}
