using UnityEngine;

/// <summary>
/// Pages of a draggable panel, one pageWidth apart along x. Sits on the panel that the scroll view moves:
/// on release the panel springs to the nearest page, the side indicators show whether more pages lie
/// each way, and reaching the last loaded page (objects) sends functionName(page) to target so it can load more.
/// The target defaults to the GameController object, since panels in prefabs cannot point into the scene.
/// </summary>
public class UIDraggablePaginate : MonoBehaviour {

	public GameObject[] objects = new GameObject[0];
	public int countOverride;
	public float pageWidth = 1024f;
	public GameObject prevIndicator;
	public GameObject nextIndicator;
	public GameObject target;
	public string functionName;

	int page;
	Vector3 origin;

	void Awake() {
		origin = transform.localPosition;
	}

	void Start() {
		UpdateSideIndicators();
	}

	void Update() {
		int p = Mathf.Clamp(Mathf.RoundToInt((origin.x - transform.localPosition.x) / pageWidth), 0, Count() - 1);
		if (p != page) {
			page = p;
			UpdateSideIndicators();
			if (page == objects.Length - 1 && !string.IsNullOrEmpty(functionName)) {
				if (target == null)
					target = GameObject.FindWithTag("GameController");
				target.SendMessage(functionName, page, SendMessageOptions.DontRequireReceiver);
			}
		}
		if (Input.touchCount == 0 && !Input.GetMouseButton(0) && transform.localPosition != PagePosition())
			SpringPanel.Begin(gameObject, PagePosition(), 8f);
	}

	int Count() {
		return Mathf.Max(1, countOverride > 0 ? countOverride : objects.Length);
	}

	Vector3 PagePosition() {
		return new Vector3(origin.x - page * pageWidth, origin.y, origin.z);
	}

	// After the page count changed: keep the page in range (Update moves the panel there).
	public void ForceUpdate() {
		page = Mathf.Clamp(page, 0, Count() - 1);
		UpdateSideIndicators();
	}

	public void UpdateSideIndicators() {
		if (prevIndicator != null)
			prevIndicator.SetActive(page > 0);
		if (nextIndicator != null)
			nextIndicator.SetActive(page < Count() - 1);
	}
}
