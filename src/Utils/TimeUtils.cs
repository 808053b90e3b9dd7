namespace Utils
{
	public static class TimeUtils
	{
		/// <summary>
		/// Seconds as "mm:ss", or "h:mm:ss" from an hour up.
		/// </summary>
		public static string FormatTime(float seconds)
		{
			int total = (int)seconds;
			int hours = total / 3600;
			int minutes = (total % 3600) / 60;
			int secs = total % 60;
			if (hours > 0)
			{
				return string.Format("{0}:{1:00}:{2:00}", hours, minutes, secs);
			}
			return string.Format("{0:00}:{1:00}", minutes, secs);
		}
	}
}
