using UnityEngine;

public class Button3D : MonoBehaviour {
	public GameObject target;
	public string functionToCall = string.Empty;
	public bool useOnce = true;
	public bool used = false;
	
	void Start () {
		if (target == null) {
			target = GameObject.FindWithTag("GameController");
		}
	}
	
	void Update () {
		// A single-use button stops listening after its first press.
		if (used && useOnce) {
			return;
		}
		CheckTouch();
		CheckMouse();
	}
	
	void CheckTouch() {
		if (Input.touchCount > 0) {
			Touch touch = Input.GetTouch(0);
			RaycastHit hit = new RaycastHit();
			if (touch.phase.Equals(TouchPhase.Began)) {
				Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
				if (Physics.Raycast(ray, out hit)) {
					if (hit.transform != null && hit.transform.gameObject == gameObject) {
						used = true;
						Debug.Log(hit.transform.gameObject.name);
						if (animation != null) {
							animation.Play();
						}
						// functionToCall defaults to an empty string, which sends nothing; target
						// must exist or SendMessage throws.
						if (!string.IsNullOrEmpty(functionToCall)) {
							target.SendMessage(functionToCall);
						}
					}
				}
			}
		}
	}
	
	void CheckMouse() {
		// GetMouseButtonDown is true only on the frame the button is pressed, so a held press fires
		// once.
		if (Input.GetMouseButtonDown(0)) {
			RaycastHit hit = new RaycastHit();
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out hit)) {
				if (hit.transform != null && hit.transform.gameObject == gameObject) {
					used = true;
					Debug.Log(hit.transform.gameObject.name);
					if (animation != null) {
						animation.Play();
					}
					if (!string.IsNullOrEmpty(functionToCall)) {
						target.SendMessage(functionToCall);
					}
				}
			}
		}
	}
	
}
