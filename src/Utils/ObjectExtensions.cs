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
				string error = "Missing " + typeof(T).Name + (message == null ? "" : ": " + message);
				Debug.LogError(error);
				throw new NullReferenceException(error);
			}
			return obj;
		}
	}
}
