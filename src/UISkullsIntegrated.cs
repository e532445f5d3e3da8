/*
 * Shows a player's collected skull count as groups of skull widgets. Pickup events for this
 * component's playerIndex are queued, and each one is applied one second later, in arrival order.
 * Update then spreads the applied count over the groups, five per group. The static instance array
 * gives other code each player's component, and NextSkullX reports the screen point where the next
 * skull will appear.
 */
using UnityEngine;
using System.Collections;

public class UISkullsIntegrated : MonoBehaviour
{
	/// <summary>
	/// Indexed by playerIndex and filled in Start, so only players 0 and 1 fit.
	/// </summary>
	public static UISkullsIntegrated[] instance = new UISkullsIntegrated[2];
	public int playerIndex;
	public UISkulls[] uiSkulls;
	public Camera uiCamera;
	public int count;
	/// <summary>
	/// The last count drawn; Update redraws only when count differs from it.
	/// </summary>
	int countInternal;
	int mergedCount = 5;
	ArrayList countToUpdate = new ArrayList();

	void OnEnable() {
		PlayerController.onItemObtained += UpdateCount;
		MultiSpawner.onPreSpawn += Reset;
		GameController.onResetMissionUI += Reset;
	}

	void OnDisable() {
		PlayerController.onItemObtained -= UpdateCount;
		MultiSpawner.onPreSpawn -= Reset;
		GameController.onResetMissionUI -= Reset;
	}

	void Start () {
		uiCamera = GameObject.FindWithTag("UICamera").camera;

		countInternal = 0;
		count = 0;

		for(int i=0; i < uiSkulls.Length; i++)
		{
			uiSkulls[i].count = 0;
		}

		instance[playerIndex] = this;
	}

	/// <summary>
	/// Matches the pre-spawn event signature; the arguments are ignored and the count and the
	/// pickups still queued are cleared.
	/// </summary>
	void Reset(int _dummy1, PlayerData _dummy2, int _dummy3) {
		count = 0;
		countToUpdate.Clear();
		CancelInvoke("UpdateCountAsync");
	}
	
	void Reset() {
		count = 0;
		countToUpdate.Clear();
		CancelInvoke("UpdateCountAsync");
	}

	void UpdateCount(int _playerIndex, int _count, int _missionCount) {
		if(playerIndex != _playerIndex)
			return;

		// Each pickup schedules its own delayed call, and each call takes one queued value, so the
		// values are applied one at a time in order.
		countToUpdate.Add(_count);
		Invoke("UpdateCountAsync", 1);
	}

	void UpdateCountAsync()
	{
		if(countToUpdate.Count > 0) {
			count = (int)countToUpdate[0];
			countToUpdate.RemoveAt(0);
		}
	}
	
	void Update () {
		if(countInternal != count) {
			countInternal = count;

			int remain = countInternal;

			// A count of 12 over three groups gives 5, 5 and 2; groups left over are reset.
			for(int i=0; i < uiSkulls.Length; i++)
			{
				if(remain > mergedCount) {
					uiSkulls[i].count = mergedCount;
					remain -= mergedCount;
				}
				else if (remain > 0) {
					uiSkulls[i].count = remain;
					remain = 0;
				}
				else {
					uiSkulls[i].Reset();
				}
			}


		}
	}

	public Vector3 NextSkullX() {
		// For 7 skulls, div is 1 and mod is 2, which points at the third slot of the second group.
		int div = countInternal / mergedCount;
		int mod = countInternal % mergedCount;

		if(div < uiSkulls.Length && uiSkulls[div] != null) {
			return uiCamera.WorldToScreenPoint(uiSkulls[div].skulls[mod].transform.position);
		}

		return Vector3.zero;
	}
}
