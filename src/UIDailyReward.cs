using System;
using UnityEngine;

/// <summary>
/// The daily reward panel; the coin displays refresh when it raises onRewardClaimed.
/// </summary>
public class UIDailyReward : MonoBehaviour {

	public static event Action onRewardClaimed;
}
