// Stand-in for NGUI's widgets: UIWidget, UILabel, UISprite, UITexture and NGUIText. They keep what they show (text, sprite name, fill, colour); nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { Center }

	private Color _color = Color.white;
	private Pivot _pivot = Pivot.Center;

	public Color color { get { return _color; } set { _color = value; } }
	public float alpha { get { return _color.a; } set { _color.a = value; } }
	public Pivot pivot { get { return _pivot; } set { _pivot = value; } }
}

public class UILabel : UIWidget
{
	private string _text = "";

	public string text { get { return _text; } set { _text = value ?? ""; } }
	public int fontSize { get; set; } = 16;
	public int finalFontSize { get { return fontSize; } }
	public NGUIText.Alignment alignment { get; set; } = NGUIText.Alignment.Automatic;
}

public class UISprite : UIWidget
{
	private float _fillAmount = 1f;

	public string spriteName { get; set; } = "";
	public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
}

public class UITexture : UIWidget
{
	public Texture mainTexture { get; set; }
}

public static class NGUIText
{
	public enum Alignment { Automatic, Center }
}
