using UnityEngine;

/// <summary>
/// A damage overlay shown for duration seconds whenever the human player is hit.
/// </summary>
public class UIDamage : MonoBehaviour {

	public float duration = 0.5f;
	float timeRemain;

	// Subscribed for the object's life, since it hides itself.
	void Awake() {
		PlayerController.onHit += OnHit;
	}

	void OnDestroy() {
		PlayerController.onHit -= OnHit;
	}

	void OnHit(float _deduct, bool _controlByAI) {
		if (_controlByAI)
			return;
		timeRemain = duration;
		gameObject.SetActive(true);
	}

	void Update() {
		timeRemain -= Time.deltaTime;
		if (timeRemain <= 0f)
			gameObject.SetActive(false);
	}
}
