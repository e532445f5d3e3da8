using UnityEngine;

/// <summary>
/// Relays OnHit from this object, such as a child collider, to another object under a configurable
/// message name.
/// </summary>
public class PassMessage : MonoBehaviour {
	public GameObject messageReceiver;
	public string message = "OnHit";

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnHit(Object _object)
	{
		if(messageReceiver != null){
			// A missing receiver method is ignored, so a misspelt message fails silently.
			messageReceiver.SendMessage(message, _object, SendMessageOptions.DontRequireReceiver);
		}
	}
}
