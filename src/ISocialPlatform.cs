using System;

/// <summary>
/// The platform's social service, where achievements and leaderboard scores are reported;
/// NullPlatform where there is none.
/// </summary>
public interface ISocialPlatform
{
	void Initialize();

	/// <summary>
	/// Called every frame.
	/// </summary>
	void Update();

	void ReportAchievementProgress(string id, float progress = 100);

	void ReportLeaderboardProgress(string id, Int64 score);
}
