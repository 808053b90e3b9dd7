// Stand-in for NGUI's UICamera, the event camera of a UI layer. NGUI delivers a touch as messages to the touched object:
// OnPress(true), OnPress(false), OnClick for a tap; OnPress(true), OnDrag(delta), OnPress(false) for a drag.
// Tap and Drag are stand-in-only entry points (the host and the tests call them); a tap or drag also raises Lean Touch's OnFingerDown.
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

	/// <summary>Stand-in only: drags the object by the delta in screen pixels.</summary>
	public static bool Drag(GameObject go, Vector2 delta)
	{
		if (!Touchable(go)) return false;
		FingerDown(go);
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	private static bool Touchable(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		UIButton button = go.GetComponent<UIButton>();
		return button == null || button.acceptsTouches;
	}

	private static void FingerDown(GameObject go)
	{
		Camera cam = NGUITools.FindCameraForLayer(go.layer);
		Vector2 screen = cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : new Vector2(Screen.width / 2f, Screen.height / 2f);
		Lean.LeanTouch.RaiseFingerDown(new Lean.LeanFinger { Index = 0, StartScreenPosition = screen, ScreenPosition = screen, LastScreenPosition = screen });
	}
}
