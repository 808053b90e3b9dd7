// Stand-in for Fabric's Crashlytics: crash reports go to the log.
using UnityEngine;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		public static void Log(string message) { Debug.Log("[Crashlytics] " + message); }

		public static void RecordCustomException(string name, string reason, string stackTraceString)
		{
			Debug.Log("[Crashlytics] " + name + ": " + reason + "\n" + stackTraceString);
		}
	}
}
