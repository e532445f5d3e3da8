// Stand-in for NGUI: the widgets (UIWidget, UILabel, UISprite, UITexture) and UIFont. Nothing is drawn here.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;
	public Material material;
	public int width = 100;
	public int height = 100;

	// NGUI rebuilds the widget's geometry on the next frame; there is no geometry here.
	public void MarkAsChanged() { }
}

public class UILabel : UIWidget {
	public string text = "";
	public Font trueTypeFont;
	public UIFont bitmapFont;
}

public class UISprite : UIWidget {
	public string spriteName;
	public float fillAmount = 1f;
}

public class UITexture : UIWidget { }

public class UIFont : MonoBehaviour { }
