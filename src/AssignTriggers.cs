/*
 * While the component is enabled, each GameController.onLoaded copies traps and trapTypes onto the
 * PlayerController of the object tagged playerTag; nothing happens if no such object exists.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AssignTriggers : MonoBehaviour {

	public GameObject trapParent;
	public float zValueOfTraps;
	public Transform[] traps;
	public int[] trapTypes;
	public GameObject rootToClean;
	public string playerTag = "Player1";

	void OnEnable (){
		GameController.onLoaded += Assign;
	}

	void OnDisable(){
		GameController.onLoaded -= Assign;
	}

	void Assign(){
		GameObject p = GameObject.FindWithTag(playerTag);
		if( p != null ){
			PlayerController plyr = p.GetComponent<PlayerController>();
			plyr.traps = traps;
			plyr.trapTypes = trapTypes;
		}
	}
}
