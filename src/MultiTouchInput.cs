using UnityEngine;

/// <summary>
/// The touches of the current frame, read from the device by Update.
/// </summary>
public static class MultiTouchInput
{
	public static Touch[] touches = new Touch[0];

	public static void Update()
	{
		touches = Input.touches;
	}
}
