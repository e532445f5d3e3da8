using UnityEngine;

/// <summary>
/// Receives reward messages from the ad service; currently it only logs them.
/// </summary>
public class PlayHavenRewardReceiver : MonoBehaviour {
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void OnPlayHavenRewardGiven (PlayHaven.Reward reward){
				
		Debug.Log (string.Format ("Reward! {0} x {1}", reward.name, reward.quantity));
	}
	
	void RequestContent () {
		// Requires a receiver on this object; SendMessage without options logs an error if none
		// exists.
		SendMessage("RequestPlayHavenContent");
	}
}
