using UnityEngine;

public class BootstrapController : MonoBehaviour {

	/// <summary>
	/// Once this countdown reaches zero, sceneToLoad is loaded from Update.
	/// </summary>
	public float timeRemainToLoad = 2.0f;
    public string sceneToLoad = "TitleScene";
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		timeRemainToLoad -= Time.deltaTime;
		if( timeRemainToLoad <=  0.0f )
			Application.LoadLevel(sceneToLoad);
	}
}
