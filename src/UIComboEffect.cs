/*
 * Holds references to combo effect objects and a hit label and has no behaviour of its own.
 */
using UnityEngine;

public class UIComboEffect : MonoBehaviour {
	public GameObject[] effects;
	public UILabel hit;
	void Start () 
	{
	}
	
	void Update () 
	{
	}
}
