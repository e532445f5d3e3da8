/*
 * Editor-only tool: ticking checkNow outside play mode logs one tab-separated line per Cutscene,
 * using its parent's name. The columns come from the last six characters of that name: the first
 * character, then 1 or 0 for S, L, R or U at positions 2 to 5.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CheckPath : MonoBehaviour {
	public bool checkNow = false;
	
	void Start () {
	}
	
	void Update () {
		if (Application.isPlaying) {
			return;
		}
		
		if (!checkNow) {
			return;
		}
		
		checkNow = false;
		Cutscene[] cutscenes = gameObject.GetComponentsInChildren<Cutscene>();
		GameObject[] gos = new GameObject[cutscenes.Length];
		for (int i = 0; i < cutscenes.Length; i++) {
			gos[i] = cutscenes[i].transform.parent.gameObject;
		}
		
		SortArrayByName(ref gos);
		string newString = string.Empty;
		for (int i = 0; i < cutscenes.Length; i++) {
			// Names must be at least six characters long, or Substring throws. For example, the
			// suffix "A_S--U" gives A 1 0 0 1.
			string suffix = gos[i].name.Substring(gos[i].name.Length - 6);
			newString += "\n" + gos[i].name;
			newString += "\t" + suffix[0];
			newString += "\t" + (suffix[2] == 'S' || suffix[2] == 's' ? "1" : "0");
			newString += "\t" + (suffix[3] == 'L' || suffix[3] == 'l' ? "1" : "0");
			newString += "\t" + (suffix[4] == 'R' || suffix[4] == 'r' ? "1" : "0");
			newString += "\t" + (suffix[5] == 'U' || suffix[5] == 'u' ? "1" : "0");
		}
		Debug.Log(newString);
	}
	
	void SortArrayByName(ref GameObject[] _g) {
		for (int i = 0; i < _g.Length; i++) {
			for (int j = i + 1; j < _g.Length; j++) {
				// Ordinal-free culture comparison of names, applied as a simple exchange sort.
				if (string.Compare(_g[i].name, _g[j].name) > 0) {
					GameObject keyGo = _g[i];
					_g[i] = _g[j];
					_g[j] = keyGo;
				}
			}
		}
	}
}
