//Editor function that logs all child GOs that have an AudioListener in them
using UnityEngine;

/// <summary>
/// Runs in the editor and logs every AudioListener under this object on each frame.
/// </summary>
[ExecuteInEditMode]
public class FindListener : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		AudioListener[] childs = GetComponentsInChildren<AudioListener>();
		foreach(var child in childs)
		{
			Debug.Log(child.name);
		}
	}
}
