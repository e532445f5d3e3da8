// Stands in for the cutscene path tool's target component: on the object a Curve moves, it takes that curve and goes to its start.
using UnityEngine;

public class CurveTarget : MonoBehaviour {
	public Curve curve;

	/// <summary>Makes this object the one _curve moves.</summary>
	public void SetCurve(Curve _curve) {
		curve = _curve;
		curve.target = transform;
	}

	/// <summary>Puts this object at the curve's first point.</summary>
	public void ResetTarget() {
		transform.position = curve.points[0].position;
	}
}
