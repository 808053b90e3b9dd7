// Stand-in for UnityEngine.Input, Touch and TouchPhase: the only finger on the screen is the one of NGUI's UICamera.Drag (taps come as NGUI messages only).
namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		private static Touch[] _touches = new Touch[0];
		public static Touch[] touches { get { return _touches; } }

		/// <summary>Stand-in only: the touches the screen reports from now on (UICamera.Drag's finger).</summary>
		internal static void SetTouches(params Touch[] touches) { _touches = touches; }
	}
}
