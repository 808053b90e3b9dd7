// Stand-in for UnityEngine.SystemInfo: the device the game is told it runs on.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in device"; } }
	}
}
