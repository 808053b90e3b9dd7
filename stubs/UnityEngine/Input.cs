// Stand-in for UnityEngine.Input, Touch and TouchPhase: a device with no finger on its screen (taps and drags come through NGUI's UICamera.Tap/Drag).
namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		private static readonly Touch[] _none = new Touch[0];

		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return _none; } }
		public static Touch GetTouch(int index) { return _none[index]; }
	}
}
