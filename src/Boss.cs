using UnityEngine;

/// <summary>
/// Has no behaviour: Start and Update are both empty here.
/// </summary>
public class Boss : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
