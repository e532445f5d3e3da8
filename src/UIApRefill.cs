/*
 * Shows the total time until energy is full, as hours:minutes:seconds, recomputed from SavedData
 * every frame.
 */
using UnityEngine;
using System;

public class UIApRefill : MonoBehaviour {
	public UILabel refillTime;
	
	void Start () {
	}
    void Update()
    {
        TimeSpan time = SavedData.timeRemainOfAp;

        int apMax = SavedData.GetApMax();
        if (SavedData.ap == apMax)
        {
            refillTime.text = string.Format("--:--");
        }
        else
        {
            // The countdown covers only the next point, and each further missing point adds
            // apMinutes. For example, 3 of 5 with 2:30 left and apMinutes 10 gives deltaAp 1 and
            // 00:12:30.
            int deltaAp = apMax - SavedData.ap - 1;
            time += new TimeSpan(0, SavedData.apMinutes * deltaAp, 0);
            refillTime.text = string.Format("{0:00}:{1:00}:{2:00}",
                                           (int)time.TotalHours,
                                           time.Minutes,
                                           time.Seconds);
        }
    }
}
