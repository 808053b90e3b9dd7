// Stand-in for the device's health data (the fitness store the Android plugin reads): today's steps and workout minutes come from HEALTH_STEPS and HEALTH_WORKOUT_MINUTES; authorization is granted on request.
using System;
using System.Globalization;
using UnityEngine;

namespace HealthData
{
	public static class HealthStore
	{
		public static bool IsAvailable
		{
			get { return true; }
		}

		/// <summary>The player grants access when asked.</summary>
		public static void RequestAuthorization(Action<bool> callback)
		{
			Debug.Log("[HealthStore] authorization requested: granted");
			if (callback != null)
			{
				callback(true);
			}
		}

		public static int StepsToday
		{
			get { return Read("HEALTH_STEPS"); }
		}

		public static int WorkoutMinutesToday
		{
			get { return Read("HEALTH_WORKOUT_MINUTES"); }
		}

		private static int Read(string variable)
		{
			int value;
			return int.TryParse(Environment.GetEnvironmentVariable(variable), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? Math.Max(value, 0) : 0;
		}
	}
}
