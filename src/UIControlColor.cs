/*
 * Applies the alpha, red, green and blue fields to every UIWidget under this object. Update
 * reapplies the colour whenever any field differs from its last applied value. Each widget's
 * colour is replaced outright.
 */
using UnityEngine;

public class UIControlColor : MonoBehaviour {
	private UIWidget[] widgets;
	/// <summary>
	/// All cached channels start at 0, so Start applies transparent black, and the first Update
	/// then copies each field in.
	/// </summary>
	private float currentValue_alpha;
    private float currentValue_r;
    private float currentValue_g;
    private float currentValue_b;
	
	public float alpha = 1.0f;
    public float color_r = 1.0f;
    public float color_g = 1.0f;
    public float color_b = 1.0f;
	
	void Start () {
		widgets = GetComponentsInChildren<UIWidget>();
		UpdateColor();
	}

	void UpdateColor()
	{
		for (int i = 0; i < widgets.Length; i++)
		{
            widgets[i].color = new Color(currentValue_r, currentValue_g, currentValue_b, currentValue_alpha);
		}
	}
	
	void Update () {
		// Each changed channel triggers its own pass, so a frame where all four change updates the
		// widgets four times.
		if (alpha != currentValue_alpha)
		{
			currentValue_alpha = alpha;
			UpdateColor();
		}

        if (color_r != currentValue_r)
        {
            currentValue_r = color_r;
            UpdateColor();
        }

        if (color_g != currentValue_g)
        {
            currentValue_g = color_g;
            UpdateColor();
        }

        if (color_b != currentValue_b)
        {
            currentValue_b = color_b;
            UpdateColor();
        }
	}
}
