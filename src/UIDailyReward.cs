using System;
using UnityEngine;

/// <summary>
/// The daily reward panel: its claim button gives the bonus diamond once a day.
/// </summary>
public class UIDailyReward : MonoBehaviour {

	public static event Action onRewardClaimed;

	void OnClaim() {
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		if (PlayerPrefs.GetString("DailyReward", "") != today) {
			PlayerPrefs.SetString("DailyReward", today);
			SavedData.Instance.iapCoins += Constant.dailyRewardBonusDiamond;
			SavedData.Instance.Save();
			if (onRewardClaimed != null)
				onRewardClaimed();
		}
		gameObject.SetActive(false);
	}
}
