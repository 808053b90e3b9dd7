// Stand-in for UnityEngine.Object: names, cloning, destruction and the null-equality of destroyed objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public partial class Object
	{
		private string _name = "";
		internal bool destroyed;
		internal bool destroyPending;
		internal bool dontDestroyOnLoad;
		private static int _nextId = 1;
		private readonly int _instanceId = _nextId++;

		public virtual string name { get { return _name; } set { _name = value ?? ""; } }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		/// <summary>
		/// Reference equality only, so a destroyed object's Equals(null) is false here; Unity's
		/// Equals compares as == does and treats a destroyed object as equal to null.
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return _instanceId; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float delay)
		{
			if (obj == null) return;
			PlayerLoop.ScheduleDestroy(obj, delay);
		}
		public static void DontDestroyOnLoad(Object obj)
		{
			if (obj is Component c) c.gameObject.dontDestroyOnLoad = true;
			else if (obj != null) obj.dontDestroyOnLoad = true;
		}
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new ArrayList();
			foreach (GameObject go in PlayerLoop.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			return (Object[])found.ToArray(type);
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Instantiate(original);
			Transform t = clone is GameObject g ? g.transform : ((Component)clone).transform;
			t.position = position;
			t.rotation = rotation;
			return clone;
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}
		public static Object Instantiate(Object original, Transform parent)
		{
			Object clone = Instantiate(original, parent, false);
			return clone;
		}
		public static Object Instantiate(Object original) { return Instantiate(original, null, true); }

		private static Object Instantiate(Object original, Transform parent, bool keepRoot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return Cloner.CloneGameObject(go, parent).Item1;
			if (original is Component comp)
			{
				var (cloneGo, map) = Cloner.CloneGameObject(comp.gameObject, parent);
				return map[comp];
			}
			return Cloner.CloneAsset(original);
		}
	}

	/// <summary>Copies a hierarchy as Unity does: the same components, serialized fields copied, references into the clone remapped.</summary>
	internal static class Cloner
	{
		public static (GameObject, Dictionary<Object, Object>) CloneGameObject(GameObject original, Transform parent)
		{
			var map = new Dictionary<Object, Object>();
			var pairs = new List<(Component, Component)>();
			GameObject root = CopyStructure(original, parent, map, pairs);
			root.name = original.name + "(Clone)";
			foreach (var (src, dst) in pairs)
			{
				if (src is Transform) continue;
				if (dst is IEngineState state) state.CopyStateFrom(src, map);
				foreach (FieldInfo f in Serialization.ClonedFields(src.GetType()))
				{
					f.SetValue(dst, Remap(f.GetValue(src), f.FieldType, map));
				}
			}
			PlayerLoop.Awaken(root);
			return (root, map);
		}

		private static GameObject CopyStructure(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var dst = new GameObject(src.name, false);
			map[src] = dst;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.activeSelfInternal = src.activeSelf;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			map[src.transform] = dst.transform;
			if (parent != null) dst.transform.SetParentInternal(parent);
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component n = dst.AddComponentInternal(c.GetType());
				if (c is Behaviour b) ((Behaviour)n).enabledInternal = b.enabled;
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform child in src.transform.children.ToList())
			{
				CopyStructure(child.gameObject, dst.transform, map, pairs);
			}
			dst.isAsset = false;
			PlayerLoop.Register(dst);
			return dst;
		}

		internal static object Remap(object value, Type type, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object o)
			{
				return map.TryGetValue(o, out Object mapped) ? mapped : value;
			}
			if (value is Array arr)
			{
				Type et = arr.GetType().GetElementType();
				Array copy = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(Remap(arr.GetValue(i), et, map), i);
				return copy;
			}
			Type vt = value.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(vt);
				Type et = vt.GetGenericArguments()[0];
				foreach (object e in (IList)value) list.Add(Remap(e, et, map));
				return list;
			}
			if (Serialization.IsSerializableClass(vt))
			{
				object copy = Activator.CreateInstance(vt);
				foreach (FieldInfo f in Serialization.SerializedFields(vt)) f.SetValue(copy, Remap(f.GetValue(value), f.FieldType, map));
				return copy;
			}
			// Any other reference, a Dictionary for one, ends up shared by the original and the
			// clone; Unity does not serialize such types, so its clone keeps what the field
			// initializer gives.
			return value;
		}

		public static Object CloneAsset(Object original)
		{
			var copy = (Object)Activator.CreateInstance(original.GetType(), true);
			// Field values are copied as they are, so arrays, lists and nested classes are shared
			// by both assets; Unity's Instantiate gives the copy its own serialized data.
			foreach (FieldInfo f in Serialization.SerializedFields(original.GetType())) f.SetValue(copy, f.GetValue(original));
			copy.name = original.name + "(Clone)";
			return copy;
		}
	}

	/// <summary>Which fields Unity would serialize.</summary>
	internal static class Serialization
	{
		private static readonly Dictionary<(Type, bool), FieldInfo[]> _cache = new Dictionary<(Type, bool), FieldInfo[]>();

		public static FieldInfo[] SerializedFields(Type type)
		{
			return Fields(type, false);
		}

		/// <summary>What a clone copies: the serialized fields, and the whole state of the vendors' stand-in components.</summary>
		public static FieldInfo[] ClonedFields(Type type)
		{
			return Fields(type, true);
		}

		private static FieldInfo[] Fields(Type type, bool vendorState)
		{
			if (_cache.TryGetValue((type, vendorState), out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t.Namespace != "UnityEngine"; t = t.BaseType)
			{
				bool vendor = vendorState && t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!vendor && (f.Name.Contains("<") || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))) continue;
					if (vendor && typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					list.Add(f);
				}
			}
			fields = list.ToArray();
			_cache[(type, vendorState)] = fields;
			return fields;
		}

		public static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsSerializable && !t.IsGenericType && t.GetConstructor(Type.EmptyTypes) != null
				&& t.Assembly != typeof(object).Assembly;
		}
	}
}
