using UnityEngine;

public class DisplayQuality : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// Quality level 0 is the lowest; children are hidden and animations stopped only once, in
		// Start.
		if (QualitySettings.GetQualityLevel() == 0) {
			MeshRenderer[] _childs = GetComponentsInChildren<MeshRenderer>();
			for (int i=0; i<_childs.Length; ++i) {
				_childs[i].enabled = false;
			}		
			
			Animation[] _anims = GetComponentsInChildren<Animation>();
			for (int i=0; i<_anims.Length; ++i) {
				_anims[i].enabled = false;
			}		
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
