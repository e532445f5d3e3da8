// Stands in for the cutscene path tool's Curve: a path through its points that a Cutscene moves a target along.
using UnityEngine;

public class Curve : MonoBehaviour {
	public Transform[] points;
	// The object moved along the path, and the seconds it takes from the first point to the last.
	public Transform target;
	public float duration = 1f;
	// Off: the path is taken from the points the first time it is used and kept. On: it is taken
	// again at each Play, so points moved after loading are followed.
	public bool activeCalculateOnly;

	Vector3[] path;

	public void Calculate() {
		path = new Vector3[points.Length];
		for (int i = 0; i < points.Length; i++)
			path[i] = points[i].position;
	}

	/// <summary>The point at _t (0..1) of the way along the path, measured by length.</summary>
	public Vector3 Evaluate(float _t) {
		if (path == null)
			Calculate();
		float total = 0f;
		for (int i = 1; i < path.Length; i++)
			total += Vector3.Distance(path[i - 1], path[i]);
		float left = Mathf.Clamp01(_t) * total;
		for (int i = 1; i < path.Length; i++) {
			float d = Vector3.Distance(path[i - 1], path[i]);
			if (left <= d && d > 0f)
				return Vector3.Lerp(path[i - 1], path[i], left / d);
			left -= d;
		}
		return path[path.Length - 1];
	}
}
