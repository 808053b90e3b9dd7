using System;
using UnityEngine;

namespace Utils
{
	public static class ObjectExtensions
	{
		/// <summary>
		/// Stops loading with an error naming what is missing.
		/// </summary>
		public static T BreakIfNull<T>(this T obj, string message = null) where T : class
		{
			if (obj == null || (obj is UnityEngine.Object && (UnityEngine.Object)(object)obj == null))
			{
				string text = "Missing " + typeof(T).Name + (message == null ? "" : ": " + message);
				Debug.LogError(text);
				throw new NullReferenceException(text);
			}
			return obj;
		}
	}
}
