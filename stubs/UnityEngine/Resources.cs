// Stand-in for UnityEngine.Resources: reads the Resources/ folder beside the program.
// A .prefab file is a placeholder prefab: each line names a component type for the root ("Type") or for a
// child ("Child/Path: Type"); an empty file is a blank object. Null serialized Component or GameObject fields
// of a prefab's components get a child named after the field carrying that type, wired the same way; a line
// "Field = Child/Path" names that child otherwise.
// A null list of serializable records gets one record per child of the child named after the field; a list of components, each such child's component.
// .txt, .tsv, .json and .bytes load as TextAsset; any other file loads as a blank asset of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
		private static readonly string[] TextExtensions = { ".txt", ".tsv", ".json", ".bytes" };

		public static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		internal static void UnloadAll() { _cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
			string file = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			string[] files = Directory.GetFiles(dir, file + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == file).OrderBy(f => f).ToArray();
			foreach (string f in files)
			{
				Object asset = LoadFile(f, type);
				if (asset != null) return asset;
			}
			return null;
		}
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type type)
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f)
				.Select(f => LoadFile(f, type)).Where(a => a != null).ToArray();
		}

		private static Object LoadFile(string file, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string key = file + "|" + type.FullName;
			if (_cache.TryGetValue(key, out Object cached) && cached != null) return cached;
			Object asset = null;
			string name = Path.GetFileNameWithoutExtension(file);
			if (ext == ".prefab")
			{
				if (type == typeof(Object) || type == typeof(GameObject)) asset = Prefab(file);
				else if (typeof(Component).IsAssignableFrom(type)) asset = Prefab(file).GetComponent(type);
			}
			else if (TextExtensions.Contains(ext))
			{
				if (type.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(File.ReadAllText(file)) { name = name };
			}
			else
			{
				Type assetType = type;
				if (type == typeof(Object)) assetType = TypeOfExtension(ext) ?? typeof(Object);
				if (!assetType.IsAbstract && !typeof(Component).IsAssignableFrom(assetType) && assetType != typeof(GameObject))
				{
					asset = (Object)Activator.CreateInstance(assetType, true);
					asset.name = name;
				}
			}
			if (asset != null) _cache[key] = asset;
			return asset;
		}

		private static Type TypeOfExtension(string ext)
		{
			switch (ext)
			{
				case ".wav": case ".mp3": case ".ogg": return TypeFinder.Find("UnityEngine.AudioClip");
				case ".png": case ".jpg": case ".psd": return TypeFinder.Find("UnityEngine.Texture2D");
				case ".mat": return TypeFinder.Find("UnityEngine.Material");
				default: return null;
			}
		}

		private static GameObject Prefab(string file)
		{
			var root = new GameObject(Path.GetFileNameWithoutExtension(file), false) { isAsset = true };
			var added = new List<Component>();
			var childNames = new Dictionary<string, string>();
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				string[] binding = line.Split('=');
				if (binding.Length == 2) { childNames[binding[0].Trim()] = binding[1].Trim(); continue; }
				GameObject target = root;
				string typeName = line;
				int colon = line.IndexOf(':');
				if (colon >= 0)
				{
					target = Child(root, line.Substring(0, colon).Trim());
					typeName = line.Substring(colon + 1).Trim();
				}
				if (typeName.Length == 0) continue;
				Type t = TypeFinder.Find(typeName);
				if (t == null) { Debug.LogError("Prefab " + file + ": no component type " + typeName); continue; }
				added.Add(target.GetComponent(t) ?? target.AddComponentInternal(t));
			}
			foreach (Component c in added) Wire(c, new List<Type>(), childNames);
			foreach (Component c in root.GetComponentsInChildren<Component>(true)) WireLists(c);
			return root;
		}

		/// <summary>
		/// An empty list of components gets the component of each child of the child named after the field, in
		/// order (lines such as "ShopContainerList/Food: ShopContainerViewPresenter").
		/// </summary>
		private static void WireLists(Component c)
		{
			foreach (FieldInfo f in Serialization.SerializedFields(c.GetType()))
			{
				Type ft = f.FieldType;
				if (!ft.IsGenericType || ft.GetGenericTypeDefinition() != typeof(List<>)) continue;
				Type et = ft.GetGenericArguments()[0];
				var list = f.GetValue(c) as System.Collections.IList;
				Transform holder = c.transform.Find(f.Name);
				if (!typeof(Component).IsAssignableFrom(et) || list == null || list.Count > 0 || holder == null) continue;
				foreach (Transform child in holder)
				{
					Component item = child.GetComponent(et);
					if (item != null) list.Add(item);
				}
			}
		}

		private static GameObject Child(GameObject root, string path)
		{
			GameObject current = root;
			foreach (string part in path.Split('/'))
			{
				Transform found = current.transform.Find(part);
				if (found == null)
				{
					var go = new GameObject(part, false) { isAsset = true };
					go.transform.SetParentInternal(current.transform);
					found = go.transform;
				}
				current = found.gameObject;
			}
			return current;
		}

		private static void Wire(Component c, List<Type> chain, Dictionary<string, string> childNames)
		{
			if (chain.Count > 6 || chain.Contains(c.GetType())) return;
			chain.Add(c.GetType());
			foreach (FieldInfo f in Serialization.SerializedFields(c.GetType()))
			{
				if (f.GetCustomAttribute<HideInInspector>() != null || f.GetValue(c) != null) continue;
				Type ft = f.FieldType;
				if (ft == typeof(string)) { f.SetValue(c, ""); continue; }
				if (ft.IsArray) { f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
				if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { f.SetValue(c, Records(c.gameObject, f.Name, ft)); continue; }
				if (Serialization.IsSerializableClass(ft)) { f.SetValue(c, Activator.CreateInstance(ft)); continue; }
				if (ft != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract)) continue;
				if (chain.Contains(ft)) continue;
				GameObject child = Child(c.gameObject, childNames.TryGetValue(f.Name, out string childName) ? childName : f.Name);
				if (ft == typeof(GameObject)) f.SetValue(c, child);
				else if (ft == typeof(Transform)) f.SetValue(c, child.transform);
				else
				{
					Component existing = child.GetComponent(ft);
					Component made = existing ?? child.AddComponentInternal(ft);
					f.SetValue(c, made);
					if (existing == null) Wire(made, chain, childNames);
				}
			}
			chain.RemoveAt(chain.Count - 1);
		}

		/// <summary>
		/// A list of serializable records gets one record per child of the child named after the field (lines such
		/// as "Bones/Head: Transform"): the record's enum or string fields take the child's name, its Transform or
		/// GameObject fields the child. Without that child the list is empty.
		/// </summary>
		private static object Records(GameObject owner, string field, Type listType)
		{
			var list = (System.Collections.IList)Activator.CreateInstance(listType);
			Type et = listType.GetGenericArguments()[0];
			Transform holder = owner.transform.Find(field);
			if (holder == null || !Serialization.IsSerializableClass(et)) return list;
			foreach (Transform child in holder)
			{
				object record = Activator.CreateInstance(et);
				foreach (FieldInfo rf in Serialization.SerializedFields(et))
				{
					if (rf.FieldType.IsEnum && Enum.TryParse(rf.FieldType, child.name, out object value)) rf.SetValue(record, value);
					else if (rf.FieldType == typeof(string)) rf.SetValue(record, child.name);
					else if (rf.FieldType == typeof(Transform)) rf.SetValue(record, child);
					else if (rf.FieldType == typeof(GameObject)) rf.SetValue(record, child.gameObject);
				}
				list.Add(record);
			}
			return list;
		}
	}

	/// <summary>Finds a type by full or simple name in every loaded assembly.</summary>
	public static class TypeFinder
	{
		public static Type Find(string name)
		{
			// An engine type first, so "Transform" is not some other loaded assembly's Transform.
			foreach (string fullName in new[] { name, "UnityEngine." + name })
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type t = a.GetType(fullName, false);
					if (t != null) return t;
				}
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
				Type t = types.FirstOrDefault(x => x.Name == name || x.FullName == name);
				if (t != null) return t;
			}
			return null;
		}
	}
}
