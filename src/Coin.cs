/*
 * Runs a pickup for one player tag. Right after spawning, if createEffectOnSpawned is set, the
 * first Update sends UpdatePlayer, spawns the effect and plays the sound once. Otherwise, the
 * first trigger from the matching tag does the same and then deactivates the object.
 */
using UnityEngine;

public class Coin : GameObjectPro {
	public bool isActive = true;
	public Transform effect;
	public AudioClip audioEffect = null;
	
	[HideInInspector]private BgmController bgmController;
	
	public string playerTag = "Player1";
	public bool playerUpdated = false;
	public bool createEffectOnSpawned = true;
	
	private Renderer meshRenderer;
	
	void Start() {
		meshRenderer = GetComponentInChildren<Renderer>();
	}

	public void OnSpawned() {
		// Reset on every spawn, so the spawn effect can fire again after reuse.
		playerUpdated = false;
		GameObject go = GameObject.FindWithTag("GameController"); 
		if (go != null) {
            bgmController = go.GetComponent<BgmController>();
		}
	}
	
	void Update() {
		// playerUpdated limits this to one frame per spawn.
		if (createEffectOnSpawned && !playerUpdated) {
			
			playerUpdated = true;
			SendMessage("UpdatePlayer", playerTag);
			
			CorruptedSmileStudio.Spawner.InstanceManager.Spawn(
					effect, transform.position, Quaternion.identity, "SpawnedEnemy");
			
			if (bgmController != null && audioEffect != null) {
				bgmController.PlaySfx(audioEffect);
			}
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if (!isActive) {
			return;
		}
		if (playerTag != other.tag) {
			return;
		}
		// Cleared first, so a second trigger in the same frame does nothing.
		isActive = false;
		SendMessage("UpdatePlayer", playerTag);
		
		CorruptedSmileStudio.Spawner.InstanceManager.Spawn(
					effect, transform.position, Quaternion.identity, "SpawnedEnemy");
		
		if (bgmController != null && audioEffect != null) {
			bgmController.PlaySfx(audioEffect);
		}
		gameObject.SetActive(false);
	}
	
}
