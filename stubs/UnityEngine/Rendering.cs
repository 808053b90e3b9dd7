// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, Mesh, Material and Shader: they keep what is set on them; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>A renderer starts with one default material, as a modelled object carries one.</summary>
	public class Renderer : Component, IEngineState
	{
		private Material[] _materials;
		private bool _instanced;

		private Material[] Slots { get { return _materials ?? (_materials = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } }); } }

		public Material sharedMaterial
		{
			get { return Slots.Length > 0 ? Slots[0] : null; }
			set { if (Slots.Length > 0) Slots[0] = value; else _materials = new[] { value }; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])Slots.Clone(); }
			set { _materials = (Material[])(value ?? new Material[0]).Clone(); _instanced = false; }
		}
		/// <summary>The first read gives this renderer copies of its shared materials and keeps them, as Unity does.</summary>
		public Material[] materials
		{
			get
			{
				if (!_instanced)
				{
					_materials = Slots.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
					_instanced = true;
				}
				return (Material[])_materials.Clone();
			}
			set { _materials = (Material[])(value ?? new Material[0]).Clone(); _instanced = true; }
		}

		public virtual void CopyStateFrom(Component source, Dictionary<Object, Object> map)
		{
			var r = (Renderer)source;
			_materials = r._materials == null ? null : (Material[])r._materials.Clone();
		}
	}

	public class MeshRenderer : Renderer { }

	/// <summary>
	/// With no mesh set, sharedMesh is a placeholder mesh whose blend shapes are named by the children of this
	/// object's child "BlendShapes" (prefab lines such as "Body/BlendShapes/Fat: Transform").
	/// </summary>
	public class SkinnedMeshRenderer : Renderer
	{
		private Mesh _mesh;
		private bool _meshSet;
		private readonly Dictionary<int, float> _weights = new Dictionary<int, float>();

		public Mesh sharedMesh
		{
			get
			{
				if (!_meshSet)
				{
					_meshSet = true;
					Transform shapes = transform.Find("BlendShapes");
					if (shapes != null)
					{
						_mesh = new Mesh { name = name };
						foreach (Transform shape in shapes) _mesh.AddBlendShapeFrame(shape.name, 100f, null, null, null);
					}
				}
				return _mesh;
			}
			set { _mesh = value; _meshSet = true; }
		}

		public void SetBlendShapeWeight(int index, float value)
		{
			Mesh m = sharedMesh;
			if (m != null && index >= 0 && index < m.blendShapeCount) _weights[index] = value;
		}
		public float GetBlendShapeWeight(int index) { return _weights.TryGetValue(index, out float w) ? w : 0f; }

		public override void CopyStateFrom(Component source, Dictionary<Object, Object> map)
		{
			base.CopyStateFrom(source, map);
			var r = (SkinnedMeshRenderer)source;
			if (r._meshSet) sharedMesh = r._mesh;
			foreach (var w in r._weights) _weights[w.Key] = w.Value;
		}
	}

	public class Mesh : Object
	{
		private readonly List<string> _blendShapes = new List<string>();

		public int blendShapeCount { get { return _blendShapes.Count; } }
		public int GetBlendShapeIndex(string blendShapeName) { return _blendShapes.IndexOf(blendShapeName); }
		/// <summary>Adds the shape by name; the stand-in keeps no vertices, so the deltas are not read.</summary>
		public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
		{
			if (!_blendShapes.Contains(shapeName)) _blendShapes.Add(shapeName);
		}
	}

	/// <summary>A shader of the stand-in declares no property list, so a material with a shader has every property asked about.</summary>
	public class Material : Object
	{
		private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (var p in source._floats) _floats[p.Key] = p.Value;
			foreach (var p in source._colors) _colors[p.Key] = p.Value;
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public bool HasProperty(string propertyName) { return shader != null && !string.IsNullOrEmpty(propertyName); }
		public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }
		public void SetColor(string propertyName, Color value) { _colors[propertyName] = value; }
		public Color GetColor(string propertyName) { return _colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		/// <summary>Every name is found; the same name gives the same shader.</summary>
		public static Shader Find(string name)
		{
			if (!_shaders.TryGetValue(name, out Shader s)) _shaders[name] = s = new Shader { name = name };
			return s;
		}
	}
}
