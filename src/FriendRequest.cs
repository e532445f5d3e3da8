using UnityEngine;
using Aperture;

/// <summary>
/// Holds no state and does nothing on Start or Update.
/// </summary>
public class FriendRequest : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
