using UnityEngine;

public class PositionTrigger : MonoBehaviour {
}
