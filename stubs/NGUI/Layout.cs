// Stand-in for NGUI: UIGrid and UITable, which lay their active children out in order.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour {
	// Cells in a line before the next one starts; 0 puts all of them on one line.
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	void Start() { Reposition(); }

	public void Reposition() {
		int x = 0, y = 0;
		foreach (Transform t in UITable.ActiveChildren(transform)) {
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
			if (++x >= maxPerLine && maxPerLine > 0) {
				x = 0;
				++y;
			}
		}
	}
}

public class UITable : MonoBehaviour {
	// Items in a row before the next row; 0 puts all of them on one row.
	public int columns;
	public Vector2 padding = Vector2.zero;

	void Start() { Reposition(); }

	// Each item takes the room of the widgets under it; a column is as wide as its widest item, a row as tall as its tallest.
	public void Reposition() {
		List<Transform> items = ActiveChildren(transform);
		Bounds[] b = new Bounds[items.Count];
		int cols = columns > 0 ? columns : Mathf.Max(items.Count, 1);
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[(items.Count + cols - 1) / cols];
		for (int i = 0; i < items.Count; i++) {
			b[i] = WidgetBounds(items[i]);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], b[i].size.x + padding.x * 2f);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], b[i].size.y + padding.y * 2f);
		}
		float x = 0f, y = 0f;
		for (int i = 0; i < items.Count; i++) {
			Transform t = items[i];
			t.localPosition = new Vector3(x + padding.x - b[i].min.x, -y - padding.y - b[i].max.y, t.localPosition.z);
			x += colWidth[i % cols];
			if (i % cols == cols - 1) {
				x = 0f;
				y += rowHeight[i / cols];
			}
		}
	}

	// The rectangles of the widgets under _t (width by height around each one's position), in _t's space.
	static Bounds WidgetBounds(Transform _t) {
		UIWidget[] widgets = _t.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
			return new Bounds(Vector3.zero, Vector3.zero);
		Bounds b = new Bounds();
		for (int i = 0; i < widgets.Length; i++) {
			Transform w = widgets[i].transform;
			Vector3 half = new Vector3(widgets[i].width * 0.5f, widgets[i].height * 0.5f, 0f);
			Vector3 a = _t.InverseTransformPoint(w.TransformPoint(-half));
			Vector3 c = _t.InverseTransformPoint(w.TransformPoint(half));
			if (i == 0)
				b = new Bounds(a, Vector3.zero);
			else
				b.Encapsulate(a);
			b.Encapsulate(c);
		}
		return b;
	}

	internal static List<Transform> ActiveChildren(Transform _parent) {
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < _parent.childCount; i++) {
			Transform t = _parent.GetChild(i);
			if (t.gameObject.activeSelf)
				list.Add(t);
		}
		return list;
	}
}
