using UnityEngine;

public class Materials : MonoBehaviour {
}
