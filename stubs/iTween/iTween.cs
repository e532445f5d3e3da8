// Stands in for iTween (pixelplacement): src only finds and destroys its tween components (TargetCircle.Remove).
using UnityEngine;

public class iTween : MonoBehaviour {
}
