using UnityEngine;

public class PointTrigger : MonoBehaviour {
}
