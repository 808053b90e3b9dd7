// Stand-in for SRF's GameObject extensions (the utility library shipped with SRDebugger).
using UnityEngine;

namespace SRF
{
	public static class SRFGameObjectExtensions
	{
		/// <summary>Sets the layer of the object and of everything under it.</summary>
		public static void SetLayerRecursive(this GameObject o, int layer)
		{
			o.layer = layer;
			foreach (Transform child in o.transform) child.gameObject.SetLayerRecursive(layer);
		}
	}
}
