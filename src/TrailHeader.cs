using UnityEngine;

public class TrailHeader : MonoBehaviour {
}
