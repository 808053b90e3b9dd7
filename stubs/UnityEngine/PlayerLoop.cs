// Stand-in only (not a Unity API): drives the engine stand-in one frame at a time. The host and the tests call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		private static readonly List<GameObject> _objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		private static readonly HashSet<MonoBehaviour> _awake = new HashSet<MonoBehaviour>();
		private static readonly HashSet<MonoBehaviour> _started = new HashSet<MonoBehaviour>();
		private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		private static readonly List<(Object obj, float at)> _destroys = new List<(Object, float)>();

		/// <summary>Raised after each frame; the host and the tests may hook it.</summary>
		public static event Action FrameEnded;

		public static IEnumerable<GameObject> SceneObjects() { return _objects.Where(g => !g.destroyed).ToList(); }
		public static IEnumerable<GameObject> RootObjects() { return SceneObjects().Where(g => g.transform.parent == null); }

		internal static void Register(GameObject go) { _objects.Add(go); }
		internal static bool IsAwake(MonoBehaviour mb) { return _awake.Contains(mb); }

		internal static void AwakeComponent(Component c)
		{
			if (!(c is MonoBehaviour mb) || _awake.Contains(mb) || mb.destroyed) return;
			_awake.Add(mb);
			_behaviours.Add(mb);
			Lifecycle.Call(mb, "Awake");
			if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed) Lifecycle.Call(mb, "OnEnable");
		}

		internal static void Awaken(GameObject root)
		{
			if (!root.activeInHierarchy) return;
			foreach (GameObject go in Subtree(root, true))
			{
				foreach (Component c in go.components.ToList()) AwakeComponent(c);
			}
		}

		private static List<GameObject> Subtree(GameObject root, bool activeSelfOnly)
		{
			var list = new List<GameObject>();
			var stack = new Stack<GameObject>();
			stack.Push(root);
			while (stack.Count > 0)
			{
				GameObject g = stack.Pop();
				list.Add(g);
				for (int i = g.transform.children.Count - 1; i >= 0; i--)
				{
					GameObject child = g.transform.children[i].gameObject;
					if (!activeSelfOnly || child.activeSelf) stack.Push(child);
				}
			}
			return list;
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			foreach (GameObject g in Subtree(go, true))
			{
				foreach (Component c in g.components.ToList())
				{
					if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
					if (nowActive)
					{
						if (!_awake.Contains(mb)) AwakeComponent(mb);
						else if (mb.enabled) Lifecycle.Call(mb, "OnEnable");
					}
					else if (_awake.Contains(mb))
					{
						if (mb.enabled) Lifecycle.Call(mb, "OnDisable");
						StopCoroutines(mb, x => true);
					}
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, root = routine };
			c.stack.Push(routine);
			Advance(c);
			if (!c.done) _coroutines.Add(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (Coroutine c in _coroutines.Where(c => c.owner == (object)owner && match(c)).ToList())
			{
				c.done = true;
				_coroutines.Remove(c);
			}
		}

		private static void Advance(Coroutine c)
		{
			c.waitingOn = null;
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.done = true;
					return;
				}
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator nested) { c.stack.Push(nested); continue; }
				if (cur is Coroutine other) { if (!other.done) { c.waitingOn = other; return; } continue; }
				if (cur is WaitForSeconds w) { c.resumeAt = Time.time + w.seconds - 0.0001f; return; }
				if (cur is WaitForEndOfFrame) { c.waitingOn = cur; return; }
				return;
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			obj.destroyPending = true;
			_destroys.Add((obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
				bool wasActive = go.activeInHierarchy;
				foreach (Component c in go.components.ToList()) DestroyComponent(c, wasActive);
				go.transform.SetParentInternal(null);
				go.destroyed = true;
				_objects.Remove(go);
			}
			else if (obj is Component comp)
			{
				// Destroying a Transform here destroys its whole GameObject, whereas Unity refuses
				// to destroy a Transform component and logs an error telling the caller to destroy
				// the GameObject instead.
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				DestroyComponent(comp, comp.gameObject.activeInHierarchy);
				comp.gameObject.components.Remove(comp);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		private static void DestroyComponent(Component c, bool wasActive)
		{
			if (c is MonoBehaviour mb && _awake.Contains(mb))
			{
				if (wasActive && mb.enabled) Lifecycle.Call(mb, "OnDisable");
				Lifecycle.Call(mb, "OnDestroy");
				StopCoroutines(mb, x => true);
				_awake.Remove(mb);
				_started.Remove(mb);
				_behaviours.Remove(mb);
			}
			c.destroyed = true;
		}

		private static IEnumerable<MonoBehaviour> Running()
		{
			return _behaviours.Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy).ToList();
		}

		/// <summary>One frame: Start, Update, coroutines, LateUpdate, end of frame, destroys.</summary>
		public static void Step(float seconds)
		{
			// Unlike Unity's loop, a frame here runs no FixedUpdate, physics, animation, rendering
			// or OnGUI step. Only the stages named above run, against a clock moved by exactly the
			// given seconds.
			Time.Advance(seconds);
			foreach (MonoBehaviour mb in Running())
			{
				if (_started.Contains(mb) || mb.destroyed || !mb.isActiveAndEnabled) continue;
				_started.Add(mb);
				object r = Lifecycle.Call(mb, "Start");
				if (r is IEnumerator e) mb.StartCoroutine(e);
			}
			foreach (MonoBehaviour mb in Running())
			{
				if (_started.Contains(mb) && mb.isActiveAndEnabled) Lifecycle.Call(mb, "Update");
			}
			RunCoroutines(false);
			foreach (MonoBehaviour mb in Running())
			{
				if (_started.Contains(mb) && mb.isActiveAndEnabled) Lifecycle.Call(mb, "LateUpdate");
			}
			RunCoroutines(true);
			foreach (var d in _destroys.ToList())
			{
				if (d.at > Time.time) continue;
				_destroys.Remove(d);
				DestroyNow(d.obj);
			}
			FrameEnded?.Invoke();
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in _coroutines.ToList())
			{
				if (c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; _coroutines.Remove(c); continue; }
				if ((c.waitingOn is WaitForEndOfFrame) != endOfFrame) continue;
				if (c.waitingOn is Coroutine other && !other.done) continue;
				if (c.resumeAt > Time.time) continue;
				c.resumeAt = 0f;
				Advance(c);
				if (c.done) _coroutines.Remove(c);
			}
		}

		/// <summary>Steps frames of the given length until the seconds have passed.</summary>
		public static void Run(float seconds, float frame = 1f / 30f)
		{
			for (float t = 0f; t < seconds - 0.0001f; t += frame) Step(frame);
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in _behaviours.Where(b => !b.destroyed).ToList()) Lifecycle.Call(mb, "OnApplicationPause", paused);
		}

		public static void Quit()
		{
			foreach (MonoBehaviour mb in _behaviours.Where(b => !b.destroyed).ToList()) Lifecycle.Call(mb, "OnApplicationQuit");
		}

		/// <summary>Destroys every object and clears the clock, the prefs cache and the loaded resources, so a fresh game can boot.</summary>
		public static void Reset()
		{
			foreach (GameObject go in RootObjects()) DestroyNow(go);
			_objects.Clear();
			_behaviours.Clear();
			_awake.Clear();
			_started.Clear();
			_coroutines.Clear();
			_destroys.Clear();
			Time.ResetClock();
			PlayerPrefs.Unload();
			Resources.UnloadAll();
			Lean.LeanTouch.Clear();
			Input.SetTouches();
			FrameEnded = null;
		}
	}

	/// <summary>Finds and calls the engine's messages by name, whatever their access, as Unity does.</summary>
	internal static class Lifecycle
	{
		private static readonly Dictionary<(Type, string), MethodInfo[]> _cache = new Dictionary<(Type, string), MethodInfo[]>();

		private static MethodInfo[] Find(Type type, string name)
		{
			if (_cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
				}
			}
			found = list.ToArray();
			_cache[(type, name)] = found;
			return found;
		}

		public static object Call(MonoBehaviour mb, string name, object arg = null)
		{
			return Invoke(mb, name, arg, out bool _);
		}

		public static bool Send(MonoBehaviour mb, string name, object arg)
		{
			Invoke(mb, name, arg, out bool found);
			return found;
		}

		public static object Invoke(MonoBehaviour mb, string name, object arg, out bool found)
		{
			MethodInfo[] methods = Find(mb.GetType(), name);
			MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == (arg == null ? 0 : 1)) ?? methods.FirstOrDefault();
			found = m != null;
			if (m == null) return null;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}
	}
}
