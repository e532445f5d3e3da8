/*
 * Switches tabs: OnTabActive shows the matching widgetOn entry and hides the matching widgetOff
 * one, then sends messageToSend with the tab index to messageTarget, which defaults to the
 * GameController-tagged object.
 */
using UnityEngine;

public class UITabControl : MonoBehaviour {

	public GameObject[] widgetOn;
	public GameObject[] widgetOff;
	public GameObject messageTarget;
	public string messageToSend;
	public int messageParam;

	void Start () {
		if(messageTarget == null)
			messageTarget = GameObject.FindWithTag("GameController");
	}
	
	void Update () {
	
	}

	void OnTabActive(int _index) {
		Debug.Log(_index);

		messageParam = _index;

		for(int i=0; i < widgetOn.Length; i++) {
			widgetOn[i].SetActive(i == messageParam);
		}

		for(int i=0; i < widgetOff.Length; i++) {
			widgetOff[i].SetActive(i != messageParam);
		}
			
		if(messageTarget != null)
			messageTarget.SendMessage(messageToSend, messageParam);
	}
}
