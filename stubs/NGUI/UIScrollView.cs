// Stand-in for NGUI's UIScrollView and UIDragScrollView: a drag on a UIDragScrollView moves its scroll view's content while the finger is down.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public bool isDragging { get; private set; }

	internal void Press(bool pressed)
	{
		if (!enabled) return;
		if (!pressed) isDragging = false;
	}

	internal void Drag(Vector2 delta)
	{
		if (!enabled) return;
		isDragging = true;
		transform.localPosition += new Vector3(delta.x, delta.y, 0f);
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void OnPress(bool pressed)
	{
		if (scrollView != null && enabled) scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && enabled) scrollView.Drag(delta);
	}
}
