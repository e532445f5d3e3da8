using UnityEngine;

public class BreakableManager : MonoBehaviour {
}
