using UnityEngine;

public class MultiSpawner : MonoBehaviour {
}
