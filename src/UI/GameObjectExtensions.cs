using UnityEngine;

namespace UI
{
	/// <summary>
	/// Hierarchy helpers for screens and the 3D models they show.
	/// </summary>
	public static class GameObjectExtensions
	{
		public static void SetLayerRecursively(this GameObject gameObject, int layer)
		{
			gameObject.layer = layer;
			foreach (Transform child in gameObject.transform)
			{
				child.gameObject.SetLayerRecursively(layer);
			}
		}

		/// <summary>
		/// Drops the "(Clone)" that Instantiate appends, so the object can be found by its prefab name.
		/// </summary>
		public static void CleanNameClone(this GameObject gameObject)
		{
			gameObject.name = gameObject.name.Replace("(Clone)", string.Empty).Trim();
		}

		public static void ResetLocal(this Transform transform)
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
		}

		/// <summary>
		/// The first descendant with the name, searched depth first; null if there is none.
		/// </summary>
		public static Transform FindChild(this GameObject gameObject, string name)
		{
			foreach (Transform child in gameObject.transform)
			{
				if (child.name == name)
				{
					return child;
				}
				Transform found = child.gameObject.FindChild(name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
