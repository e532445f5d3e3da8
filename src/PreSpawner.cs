using UnityEngine;

public class PreSpawner : MonoBehaviour {
}
