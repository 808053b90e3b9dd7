// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (+ .GameCenter): no account is signed in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static readonly ILocalUser _localUser = new NoAccountUser();

		public static ILocalUser localUser { get { return _localUser; } }

		public static void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(new IAchievement[0]); }
		public static void LoadScores(string leaderboardID, Action<IScore[]> callback) { callback?.Invoke(new IScore[0]); }
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("[Social] ReportScore " + board + " " + score + ": not signed in");
			callback?.Invoke(false);
		}
		public static void ShowLeaderboardUI() { Debug.Log("[Social] ShowLeaderboardUI: not signed in"); }

		private sealed class NoAccountUser : ILocalUser
		{
			public bool authenticated { get { return false; } }
			public string userName { get { return ""; } }
			public string id { get { return ""; } }
			/// <summary>
			/// Authenticate always answers false here, while in Unity the result comes from the
			/// active social platform, which may sign a user in.
			/// </summary>
			public void Authenticate(Action<bool> callback)
			{
				Debug.Log("[Social] Authenticate: no account");
				callback?.Invoke(false);
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string userName { get; }
		string id { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; set; }
		void ReportProgress(Action<bool> callback);
	}

	public interface IScore
	{
		long value { get; }
		string userID { get; }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	// The tree imports this namespace but calls none of its members.
	internal static class GameCenterPlatform { }
}
