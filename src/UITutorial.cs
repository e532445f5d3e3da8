/*
 * Shows only the tutorial page whose index is given to OnPage; an index out of range hides all
 * pages.
 */
using UnityEngine;

public class UITutorial : MonoBehaviour {

	public GameObject[] pages;
	GameObject gameController;

	void Start () {
		gameController = GameObject.FindWithTag("GameController");
	}
	
	void Update () {
	
	}

	public void OnPage(int _page) {
		for(int i = 0; i < pages.Length; i++ ) {
			pages[i].SetActive(i == _page);
		}
	}

}
