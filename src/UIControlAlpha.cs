/*
 * Applies one alpha value to every UIWidget under this object, either on the widget colours or on
 * their materials, and also runs in edit mode. Update reapplies it only when alpha differs from
 * the last value applied, so changing the field alone is enough.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIControlAlpha : MonoBehaviour {
	private UIWidget[] widgets;
	/// <summary>
	/// Starts at 0, so Start's UpdateAlpha makes the widgets transparent until the first Update
	/// copies alpha in.
	/// </summary>
	private float currentValue;
	
	public bool controlMaterial = false;
	
	public float alpha = 1.0f;

    public bool initialSetAsZero = false;
	
	void Start () {
		widgets = GetComponentsInChildren<UIWidget>();
        if (initialSetAsZero == true)
        {
            alpha = 0;
        }
		UpdateAlpha();
	}

    void OnEnable()
    {
        // widgets is null before Start, so the first enable leaves the reset to Start.
        if (widgets != null && initialSetAsZero == true)
        {
            alpha = 0;
            UpdateAlpha();
        }
    }

	void UpdateAlpha()
	{
		for (int i = 0; i < widgets.Length; i++)
		{
			// Only the alpha channel changes; red, green and blue are kept.
			if(controlMaterial)
				widgets [i].material.color = new Color(widgets [i].material.color.r, widgets [i].material.color.g, widgets [i].material.color.b, currentValue);
			else
				widgets[i].color = new Color(widgets[i].color.r, widgets[i].color.g, widgets[i].color.b, currentValue);
		}
	}
	
	void Update () {
		if (alpha != currentValue)
		{
			currentValue = alpha;
			UpdateAlpha();
		}
	}
}
