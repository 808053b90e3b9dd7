// Stand-in for NGUI's UICamera, the event camera of a UI layer. NGUI delivers a touch as messages to the touched object:
// OnPress(true), OnPress(false), OnClick for a tap; OnPress(true), OnDrag(delta), OnPress(false) for a drag.
// Tap and Drag are stand-in-only entry points (the host and the tests call them); a tap or drag also raises Lean Touch's OnFingerDown,
// and a drag's finger is also in Input.touches while it lasts.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	/// <summary>Stand-in only: taps the object. False when it cannot be touched (inactive, or a disabled UIButton).</summary>
	public static bool Tap(GameObject go)
	{
		if (!Touchable(go)) return false;
		FingerDown(go);
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// <summary>
	/// Stand-in only: drags the object by the delta in screen pixels. As a finger does, over frames: it goes down now
	/// (OnPress(true), touch Began), moves at the end of the next frame (OnDrag, touch Moved), rests one frame (touch
	/// Stationary) and lifts at the end of the third (touch Ended, OnPress(false)); Input.touches follow it.
	/// </summary>
	public static bool Drag(GameObject go, Vector2 delta)
	{
		if (!Touchable(go)) return false;
		Vector2 start = FingerDown(go);
		Vector2 end = start + delta;
		Input.SetTouches(new Touch { phase = TouchPhase.Began, position = start });
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		int frame = 0;
		System.Action step = null;
		step = () =>
		{
			frame++;
			if (frame == 1)
			{
				Input.SetTouches(new Touch { phase = TouchPhase.Moved, position = end, deltaPosition = delta });
				if (go != null) go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
			}
			else if (frame == 2)
			{
				Input.SetTouches(new Touch { phase = TouchPhase.Stationary, position = end });
			}
			else if (frame == 3)
			{
				Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = end });
				if (go != null) go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				Input.SetTouches();
				PlayerLoop.FrameEnded -= step;
			}
		};
		PlayerLoop.FrameEnded += step;
		return true;
	}

	private static bool Touchable(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		UIButton button = go.GetComponent<UIButton>();
		return button == null || button.acceptsTouches;
	}

	private static Vector2 FingerDown(GameObject go)
	{
		Camera cam = NGUITools.FindCameraForLayer(go.layer);
		Vector2 screen = cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : new Vector2(Screen.width / 2f, Screen.height / 2f);
		Lean.LeanTouch.RaiseFingerDown(new Lean.LeanFinger { Index = 0, StartScreenPosition = screen, ScreenPosition = screen, LastScreenPosition = screen });
		return screen;
	}
}
