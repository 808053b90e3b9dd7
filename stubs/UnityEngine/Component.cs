// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: components with enable state and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component : Object
	{
		[NonSerialized] internal GameObject gameObjectInternal;

		public GameObject gameObject { get { return gameObjectInternal; } }
		public Transform transform { get { return gameObjectInternal.transform; } }
		public override string name { get { return gameObjectInternal.name; } set { gameObjectInternal.name = value; } }
		/// <summary>
		/// A plain string comparison: an undefined tag just gives false here, while Unity also logs
		/// an error for it.
		/// </summary>
		public bool CompareTag(string t) { return gameObjectInternal.tag == t; }

		public T GetComponent<T>() { return gameObjectInternal.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObjectInternal.GetComponent(type); }
		public T GetComponentInChildren<T>() { return gameObjectInternal.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObjectInternal.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectInternal.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObjectInternal.SendMessage(methodName, value, options);
		}
	}

	public partial class Behaviour : Component
	{
		[NonSerialized] internal bool enabledInternal = true;

		public bool enabled
		{
			get { return enabledInternal; }
			set
			{
				if (enabledInternal == value) return;
				enabledInternal = value;
				if (this is MonoBehaviour mb && gameObject.activeInHierarchy && PlayerLoop.IsAwake(mb))
				{
					Lifecycle.Call(mb, value ? "OnEnable" : "OnDisable");
				}
			}
		}
		public bool isActiveAndEnabled { get { return enabledInternal && gameObject.activeInHierarchy; } }
	}

	public partial class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return PlayerLoop.StartCoroutine(this, routine);
		}
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object result = Lifecycle.Invoke(this, methodName, value, out bool found);
			if (!found) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			Coroutine c = StartCoroutine(result as IEnumerator);
			if (c != null) c.methodName = methodName;
			return c;
		}
		public void StopCoroutine(Coroutine routine) { PlayerLoop.StopCoroutines(this, c => c == routine); }
		public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this, c => true); }
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float resumeAt;
		internal bool done;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
}
