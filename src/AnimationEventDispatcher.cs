using System;
using UnityEngine;

/// <summary>
/// Sits beside the Animator: the animation clips' events call OnAnimationEvent with the event's name,
/// which is handed on to the listeners with this object as the sender.
/// </summary>
public class AnimationEventDispatcher : MonoBehaviour
{
	public event Action<GameObject, string> AnimationEvent;

	public void OnAnimationEvent(string eventName)
	{
		if (AnimationEvent != null)
		{
			AnimationEvent(gameObject, eventName);
		}
	}
}
