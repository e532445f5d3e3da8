using UnityEngine;

public class SwapMaterial : MonoBehaviour {
}
