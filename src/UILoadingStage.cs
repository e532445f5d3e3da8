/*
 * Shows the loading screen from TitleSceneManager.onLoadingStage until
 * GameController.onPostLoaded. DontDestroyOnLoad keeps it alive across the scene load it covers.
 */
using UnityEngine;

public class UILoadingStage : MonoBehaviour {
	public GameObject ui;
	public Transform map;
	public UITextMulti tip;
	
	public int xPerStage = 80;
	private int tipCount = 18;
	
	void OnEnable () {
		TitleSceneManager.onLoadingStage += OnActive;
		GameController.onPostLoaded += OnInActive;
	}
	
	void OnDisable()
	{
		TitleSceneManager.onLoadingStage -= OnActive;
		GameController.onPostLoaded -= OnInActive;
	}
	
	void Start()
	{
		ui.SetActive(false);
		DontDestroyOnLoad(this.gameObject);
	}
	
	void OnActive()
	{
		// The map slides left by xPerStage per stage, so stage 3 puts it at x = -240.
		map.localPosition = new Vector3(-SavedData.Instance.currentStage * xPerStage,  map.localPosition.y, map.localPosition.z);
		ui.SetActive(true);
		// A random value of 0.35 gives 0.35 × 18 + 1 = 7.3, truncated to 7, which yields the key
		// "tips 07".
		string key = string.Format("tips {0:00}", (int)(Random.value * tipCount + 1));
		tip.SetKey(key);
	}
	
	void OnInActive()
	{
		ui.SetActive(false);
	}
}
