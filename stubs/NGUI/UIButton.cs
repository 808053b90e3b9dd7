// Stand-in for NGUI's UIButton: enabled state (a disabled button gets no taps, see UICamera.Tap), its normal sprite and default colour, shown on its target widget.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;

	private bool _acceptsTouches = true;
	private string _normalSprite;
	private Color _defaultColor = Color.white;

	/// <summary>False when the button or its touch area is off; NGUI then delivers it no events.</summary>
	public bool isEnabled
	{
		get { return enabled && _acceptsTouches; }
		set { _acceptsTouches = value; }
	}

	internal bool acceptsTouches { get { return _acceptsTouches; } }

	public string normalSprite
	{
		get { return _normalSprite; }
		set
		{
			_normalSprite = value;
			UISprite sprite = Target.GetComponent<UISprite>();
			if (sprite != null) sprite.spriteName = value;
		}
	}

	public Color defaultColor
	{
		get { return _defaultColor; }
		set
		{
			_defaultColor = value;
			UIWidget widget = Target.GetComponent<UIWidget>();
			if (widget != null) widget.color = value;
		}
	}

	private GameObject Target { get { return tweenTarget != null ? tweenTarget : gameObject; } }
}
