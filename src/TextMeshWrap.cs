using UnityEngine;

[ExecuteInEditMode]
public class TextMeshWrap : MonoBehaviour
{
	public bool checkNow = false;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		// Clearing the flag makes a check run once per toggle in the inspector.
		if (!checkNow)
			return;

		checkNow = false;
	}


}
