// Stand-in for UnityEngine.Camera, Rect and the screen/viewport/world projections. Nothing is drawn: Render only fills the target texture's size.
using System;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only two of Unity's clear flags are here; Unity also has SolidColor (2) and Nothing (4).
	/// </summary>
	public enum CameraClearFlags { Skybox = 1, Depth = 3 }

	public sealed class Camera : Behaviour
	{
		public float depth;
		public int cullingMask = -1;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;

		/// <summary>The enabled camera tagged MainCamera; failing that, one under an object named MainCamera (a placeholder prefab cannot carry a tag).</summary>
		public static Camera main
		{
			get
			{
				Camera[] cameras = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
				return cameras.FirstOrDefault(c => c.CompareTag("MainCamera"))
					?? cameras.FirstOrDefault(c => c.transform.root.name.StartsWith("MainCamera", StringComparison.Ordinal));
			}
		}

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		/// <summary>No renderer: the target keeps its blank pixels.</summary>
		public void Render() { }

		public Vector3 WorldToViewportPoint(Vector3 world)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			if (orthographic)
			{
				return new Vector3(0.5f + local.x / (2f * orthographicSize * aspect), 0.5f + local.y / (2f * orthographicSize), local.z);
			}
			float halfHeight = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float z = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
			return new Vector3(0.5f + local.x / (2f * z * halfHeight * aspect), 0.5f + local.y / (2f * z * halfHeight), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 viewport)
		{
			Vector3 local;
			if (orthographic)
			{
				local = new Vector3((viewport.x - 0.5f) * 2f * orthographicSize * aspect, (viewport.y - 0.5f) * 2f * orthographicSize, viewport.z);
			}
			else
			{
				float halfHeight = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				local = new Vector3((viewport.x - 0.5f) * 2f * viewport.z * halfHeight * aspect, (viewport.y - 0.5f) * 2f * viewport.z * halfHeight, viewport.z);
			}
			return transform.rotation * local + transform.position;
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 v = WorldToViewportPoint(world);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}
	}

	[Serializable]
	public struct Rect
	{
		/// <summary>
		/// Only the four fields; Unity's Rect also has members such as xMin, center and Contains,
		/// which are absent here.
		/// </summary>
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}
}
