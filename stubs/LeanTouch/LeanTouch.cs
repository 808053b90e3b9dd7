// Stand-in for Lean Touch: the finger-down event, raised by NGUI's stand-in UICamera.Tap/Drag.
using System;
using UnityEngine;

namespace Lean
{
	public class LeanFinger
	{
		public int Index;
		public Vector2 StartScreenPosition;
		public Vector2 LastScreenPosition;
		public Vector2 ScreenPosition;
	}

	public static class LeanTouch
	{
		public static event Action<LeanFinger> OnFingerDown;

		internal static void Clear()
		{
			OnFingerDown = null;
		}

		internal static void RaiseFingerDown(LeanFinger finger)
		{
			Action<LeanFinger> handler = OnFingerDown;
			if (handler != null) handler(finger);
		}
	}
}
