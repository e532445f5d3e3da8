using UnityEngine;

public class SpawnAI : MonoBehaviour {
}
