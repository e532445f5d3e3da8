/*
 * Edit-mode tool: ticking checkNow logs the font and hierarchy path of every UILabel under this
 * object, then clears the tick.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CheckUILabel : MonoBehaviour {
	public bool checkNow;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Does nothing in play mode; only edit-mode updates act.
        if (Application.isPlaying)
        {
            return;
        }

		if(checkNow) {
			checkNow = false;
			UILabel[] labels = this.gameObject.GetComponentsInChildren<UILabel>();
			foreach(UILabel lbl in labels) {
                // Stays empty when a label has neither a TrueType nor a bitmap font.
                string fontStr = string.Empty;
                if (lbl.trueTypeFont != null)
                {
                    fontStr = lbl.trueTypeFont.ToString();
                }
                else if (lbl.bitmapFont != null)
                {
                    fontStr = lbl.bitmapFont.ToString();
                }
                Debug.Log(string.Format("font:{0}, name:{1}", fontStr, FindFullPath(lbl.gameObject)));
			}
		}
	}
	
	/// <summary>
	/// Builds the path by walking up the parents, e.g. "Root&gt;Panel&gt;Label".
	/// </summary>
	string FindFullPath(GameObject _g)
	{
		string fullPath = _g.name;
		Transform parentTrans = _g.transform.parent;
		while(parentTrans != null)
		{
			fullPath = parentTrans.name + ">" + fullPath;
			parentTrans = parentTrans.parent;
		}
		return fullPath;
	}
}
