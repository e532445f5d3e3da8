/*
 * Returns the controller found by its tag, or else spawns it from a prefab, and keeps it alive
 * across scene changes. LoadScene runs a coroutine that loads the scene through the base class
 * helper in bundle mode, or Application.LoadLevel otherwise, then unloads assets no longer
 * referenced.
 */
using UnityEngine;
using System.Collections;

public class LoadSceneController : SceneLoader
{
	public string emptySceneName = "EmptyScene";

	public static LoadSceneController GetInstance ()
	{
		GameObject gLoadSceneController = GameObject.FindWithTag("LoadSceneController");

		if(gLoadSceneController!= null)
			return gLoadSceneController.GetComponent<LoadSceneController>();

		gLoadSceneController = (GameObject)Instantiate(GameObjectPro.Load("11_GamePlay/LoadSceneController"));

		return gLoadSceneController.GetComponent<LoadSceneController>();
	}


	void Start () 
	{
		// The coroutine runs on this object, so it must survive the scene change it triggers to
		// reach the unload step.
		DontDestroyOnLoad(this.gameObject);

	}

	void Update () {
		

	 }

	public void LoadScene(string _sceneName)
	{
		StartCoroutine(LoadSceneAsync(_sceneName));
	}

	private IEnumerator LoadSceneAsync(string _sceneName){

		if(Constant.useAssetBundle){

			yield return LoadHelper(_sceneName, false);

		}else{
			Application.LoadLevel(_sceneName);
		}
		// Waits for the unload to finish, freeing assets the previous scene left unreferenced.
		yield return Resources.UnloadUnusedAssets();
	}

}
