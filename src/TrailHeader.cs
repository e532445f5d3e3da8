using UnityEngine;

/// <summary>
/// A bullet's trail: follows the bullet whose SpawnAI id it is given ("SetId"), and goes back to
/// its pool once that bullet is gone (target cleared).
/// </summary>
public class TrailHeader : MonoBehaviour {
	public Transform target;
	public float timeToRemove = 0.5f;
	bool following;

	void SetId(int _id) {
		foreach (Bullet b in Bullet.activeBullets.Values) {
			SpawnAI s = b.GetComponent<SpawnAI>();
			if (s != null && s.GetId() == _id) {
				target = b.transform;
				following = true;
			}
		}
	}

	void LateUpdate() {
		if (target != null) {
			transform.position = target.position;
		} else if (following) {
			following = false;
			SendMessage("RemoveAsync", timeToRemove, SendMessageOptions.DontRequireReceiver);
		}
	}
}
