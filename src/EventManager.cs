/*
 * Keeps one multicast delegate per payload type: AddListener chains a listener onto it,
 * RemoveListener unchains it and drops the key once none remain, and Raise invokes the chain, or
 * does nothing if the type has no listeners.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Typed publish/subscribe: listeners are keyed by the payload's class.
/// </summary>
public class EventManager
{
	private readonly Dictionary<Type, Delegate> _listeners = new Dictionary<Type, Delegate>();

	public void AddListener<T>(Action<T> listener)
	{
		Delegate current;
		_listeners.TryGetValue(typeof(T), out current);
		// With no entry, current stays null and Delegate.Combine returns the listener itself.
		_listeners[typeof(T)] = Delegate.Combine(current, listener);
	}

	public void RemoveListener<T>(Action<T> listener)
	{
		Delegate current;
		if (_listeners.TryGetValue(typeof(T), out current))
		{
			current = Delegate.Remove(current, listener);
			if (current == null) _listeners.Remove(typeof(T));
			else _listeners[typeof(T)] = current;
		}
	}

	public void Raise<T>(T gameEvent)
	{
		Delegate current;
		// Lookup uses the exact static type T, so listeners of a base type are not called.
		if (_listeners.TryGetValue(typeof(T), out current))
		{
			((Action<T>)current)(gameEvent);
		}
	}
}
