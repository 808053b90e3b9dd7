/*
 * Implements the social platform interface with empty methods, so updates and progress reports do
 * nothing.
 */
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class NullPlatform : ISocialPlatform
{
	public void Initialize()
	{
	}
	
	public void Update()
	{
	}
	
	public void ReportAchievementProgress(string id, float progress = 100)
	{
	}
	
	public void ReportLeaderboardProgress(string id, Int64 score)
	{
	}
}
