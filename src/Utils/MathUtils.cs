using System.Globalization;
using UnityEngine;

namespace Utils
{
	public static class MathUtils
	{
		/// <summary>
		/// The absolute shortest difference between two angles in degrees.
		/// </summary>
		public static float AngleDifference(float a, float b)
		{
			return Mathf.Abs(Mathf.DeltaAngle(a, b));
		}

		/// <summary>
		/// Reads back a Vector3 written by Vector3.ToString, "(x, y, z)".
		/// </summary>
		public static Vector3 Parse(string text)
		{
			string[] parts = text.Trim('(', ')', ' ').Split(',');
			Vector3 result = Vector3.zero;
			for (int i = 0; i < parts.Length && i < 3; i++)
			{
				result[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
			}
			return result;
		}
	}
}
