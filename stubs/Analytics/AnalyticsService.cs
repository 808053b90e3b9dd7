// Stand-in for the analytics SDK: each event is written to the log instead of being sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Analytics
{
	public static class AnalyticsService
	{
		public static void LogEvent(string name, Dictionary<string, object> parameters = null)
		{
			string values = parameters == null ? string.Empty : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
			Debug.Log("[Analytics] " + name + values);
		}
	}
}
