using UnityEngine;

public class PlayerUpdate : MonoBehaviour {
}
