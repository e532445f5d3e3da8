/*
 * Moves a spear forward each frame and, on touching a collider whose tag matches the target's,
 * messages the target, tells its origin to stop firing, then destroys itself.
 */
using UnityEngine;

public class TrapSpear : MonoBehaviour {

    public Transform from;
    public Transform target;    // who the trap attack
	public string messageOnTrigger = "OnHurt";
	public float speed = 4.0f;

	void Start () {
	
	}

	void Update () {
		transform.Translate(Vector3.forward * speed * Time.deltaTime);
	}

    void EvaluateTrigger (Collider other) {
        if (target.gameObject.tag == other.collider.gameObject.tag) {
            target.SendMessage(messageOnTrigger, SendMessageOptions.DontRequireReceiver);
            
             // come back to his initial position
            from.SendMessage("OnPlayAnimation", 0, SendMessageOptions.DontRequireReceiver);
            Destroy(gameObject); 
        }
    }

    void OnTriggerEnter (Collider other) {
        EvaluateTrigger(other);
    }

    void OnTriggerStay (Collider other) {
        EvaluateTrigger(other);
    }
}
