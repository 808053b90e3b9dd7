// Stand-in for SRF's Transform extensions (the utility library shipped with SRDebugger).
using UnityEngine;

namespace SRF
{
	public static class SRFTransformExtensions
	{
		/// <summary>Back to the parent's origin: no local offset, rotation or scale.</summary>
		public static void ResetLocal(this Transform t)
		{
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
	}
}
