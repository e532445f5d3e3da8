using UnityEngine;

[ExecuteInEditMode]
public class TestGetFBController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Runs only in the editor outside Play mode, listing every FacebookController name found
		// among the children.
		if(Application.isPlaying)
			return;

		FacebookController[] fbs = GetComponentsInChildren<FacebookController>();
		
		foreach(FacebookController fb in fbs){
			Debug.Log(fb.name);
			}

	}
}
