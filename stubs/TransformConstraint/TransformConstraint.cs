// Stands in for the TransformConstraint of UnityConstraints: keeps this object on its target's position and rotation.
using UnityEngine;

public class TransformConstraint : MonoBehaviour {
	public Transform target;

	void LateUpdate() {
		if (target == null)
			return;
		transform.position = target.position;
		transform.rotation = target.rotation;
	}
}
