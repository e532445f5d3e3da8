/*
 * Reacts only to the first hit after each enable, and only from a bullet with fromPlayer set. It
 * notifies the bullet and may spawn a pooled reward; a spawned Coin takes the player's tag.
 */
using UnityEngine;

public class DropCoin : MonoBehaviour {
	public Transform[] rewardPrefabs;
	public float explosionForce = 100f;
	private bool hitted = false;
	
	public string poolName = "SpawnedEnemy";
	
	void OnEnable() {
		hitted = false;
	}
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnHit(Bullet _bullet) {
		
		if (hitted) {
			return;
		}
		hitted = true;
		
		Debug.Log("OnHit");
		if (_bullet != null && _bullet.fromPlayer != null) {
			_bullet.OnHitBreakable();
			
			// The bound of 1 means only rewardPrefabs[0] and rewardDropRateForBreakable[0] are
			// examined, with one roll against that rate.
			for (int i=0; i<1; ++i) {
				if (UnityEngine.Random.value <= Constant.rewardDropRateForBreakable[i]) {
					var _reward = CorruptedSmileStudio.Spawner.InstanceManager.Spawn(rewardPrefabs[i], transform.position, Quaternion.identity, poolName).gameObject;
					var _coin = _reward.GetComponent<Coin>();
					if (_coin != null) {
						_coin.playerTag = _bullet.fromPlayer.tag;
					}
					break;
				}
			}
		}
		
		
	}
}
