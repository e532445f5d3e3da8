using UnityEngine;

/// <summary>
/// Creates the ad manager only if no object with its tag exists, so reloading scenes does not
/// duplicate it.
/// </summary>
public class PlayHavenController : MonoBehaviour 
{
	public Transform playHavenManagerPrefab;
	public GameObject playHavenPause;

	// Use this for initialization
	void Start () {
		if(playHavenManagerPrefab!=null && GameObject.FindWithTag("PlayHavenManager")==null){
			Instantiate(playHavenManagerPrefab, Vector3.zero, Quaternion.identity);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void OnPause ()
	{
	}
}
