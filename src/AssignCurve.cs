/*
 * Editor-only one-shot tool. Ticking assignNow outside play mode gives each child NpcEvent the
 * first Curve found under its parent through SetCurve, then calls ResetTarget.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AssignCurve : MonoBehaviour {

	public bool assignNow;

	void Start () {
		
	}
	
	void Update () {
		if(Application.isPlaying){
			return;
		}
		
		if(assignNow) {
			assignNow = false;
			AssignHelper();
		}
	}
	
	private void AssignHelper() {
		NpcEvent[] _npcEventArray = GetComponentsInChildren<NpcEvent>();
		for(int i = 0; i < _npcEventArray.Length; ++i) {
			Curve _crv = _npcEventArray[i].transform.parent.gameObject.GetComponentInChildren<Curve>();
			if(_crv != null) {
				_npcEventArray[i].SendMessage("SetCurve", _crv);
				_npcEventArray[i].SendMessage("ResetTarget");
			}
		}
	}
}
