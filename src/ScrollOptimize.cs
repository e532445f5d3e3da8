/*
 * Shows only the list items whose colliders the UI camera can see, plus paddingCount neighbours on
 * each side, and hides the rest. Add keeps items and itemColliders at matching indices, which
 * Update relies on. Update rescans only on frames when the camera has moved.
 */
using UnityEngine;
using System.Collections;

public class ScrollOptimize : MonoBehaviour {
	public Camera uiCamera;
	public ArrayList items = new ArrayList();
	public ArrayList itemColliders = new ArrayList();
	public int visibleFrom;
	public int visibleTo;
	public int paddingCount = 2;

	Vector3 cameraLastPos = Vector3.zero;
	
	void Start() {
		cameraLastPos = uiCamera.transform.position;
	}

	void Update () {
		if (cameraLastPos == uiCamera.transform.position)
			return;
		cameraLastPos = uiCamera.transform.position;
		
		// Start inverted so any visible collider narrows the range; if none is visible, padding
		// leaves visibleFrom past the last item and every item is hidden.
		visibleFrom = itemColliders.Count+paddingCount;
		visibleTo = 0;
		for (int i=0; i<itemColliders.Count; i++) {
			Collider c = (Collider)itemColliders[i];
			if (c.IsVisibleFrom(uiCamera)) {
				visibleFrom = Mathf.Min(i, visibleFrom);
				visibleTo = Mathf.Max(i, visibleTo);
			}
		}
		// If indices 5 to 8 are visible and padding is 2, the active range becomes 3 to 10,
		// clipped to the list bounds.
		visibleFrom = Mathf.Max(visibleFrom-paddingCount, 0);
		visibleTo = Mathf.Min(visibleTo+paddingCount, itemColliders.Count-1);
		
		for (int i=0; i<items.Count; i++) {
			GameObject g = (GameObject)items[i];
			if (i >= visibleFrom && i <= visibleTo) {
				g.SetActive(true);
			} else {
				g.SetActive(false);
			}
		}
	}
	
	public void Add(GameObject _g) {
		items.Add(_g);
		itemColliders.Add(_g.collider);
	}
	
	public void Clear() {
		items.Clear();
		itemColliders.Clear();
	}
}
