/*
 * Reports achievements and leaderboard scores through Unity's Social API. Initialize starts
 * authentication and seeds a fixed set of leaderboard ids with zero. Update is polled repeatedly
 * and waits until the local user is authenticated. It then runs once: it passes the user name to
 * the PlayFab manager, caches achievements by id and loads the user's own score for each
 * leaderboard. Nothing is reported while unauthenticated, and achievement progress is sent only
 * for ids already cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class iOSPlatform : ISocialPlatform
{
	Dictionary<string, IAchievement> achievementList = new Dictionary<string, IAchievement>();
	Dictionary<string, long> scores = new Dictionary<string, long>();

	bool retrievedGCNames = false;

	public void Initialize()
	{
		// This call needs to be made before we can proceed to other calls in the Social API
		Social.localUser.Authenticate(null);

		scores.Add("com.fitthefat2.currentweight", 0);
		scores.Add("com.fitthefat2.ropesskipped", 0);
		scores.Add("com.fitthefat2.dumbbellreps", 0);
		scores.Add("com.fitthefat2.punchesthrown", 0);
		scores.Add("com.fitthefat2.randistance", 0);
	}
	
	public void Update()
	{
		if (Social.localUser.authenticated && !retrievedGCNames)
		{
			// Set before the asynchronous loads start, so later frames do not start them again.
			retrievedGCNames = true;

			MonoBehaviourSingleton<PlayFabManager>.Instance.GetLinkedGameCenterIDs(Social.localUser.userName);
			
			Social.LoadAchievements(achievements => {
				// Replaces the cache when results arrive. Until then, achievement reports find no
				// entry and are skipped.
				achievementList = achievements.ToDictionary(a => a.id, a => a);
			});

			foreach (string id in scores.Keys)
			{
				Social.LoadScores(id, scoreList => {

					foreach (IScore score in scoreList)
					{
						// Of the scores listed, only the local user's own is kept.
						if (score.userID == Social.localUser.id)
						{
							scores[id] = score.value;
						}
					}
				});
			}
		}
	}

	public void ReportAchievementProgress(string id, float progress = 100)
	{
		if (Social.localUser.authenticated)
		{
			IAchievement achievement = null;

			if (achievementList.TryGetValue(id, out achievement))
			{
				achievement.percentCompleted = progress;
				achievement.ReportProgress(success => {
				});
			}
		}
	}

	public void ReportLeaderboardProgress(string id, Int64 score)
	{
		if (Social.localUser.authenticated)
		{
			Social.ReportScore(score, id, success => {
			});
		}
	}
}
