using System;
using UnityEngine;

// Sign-in, leaderboard and achievements through Social (Google Play Games on the device).
public class LsGPGS : MonoBehaviour
{
	public static LsGPGS Static;

	const string leaderboardId = "leaderboard_stage";

	public bool isLogined;

	void Awake()
	{
		Static = this;
	}

	// Nothing to set up: Social's platform is ready.
	public void Initialize()
	{
	}

	public void Login(Action<bool> inCallback)
	{
		Social.localUser.Authenticate(success =>
		{
			isLogined = success;
			if (inCallback != null)
				inCallback(success);
		});
	}

	public void Logout()
	{
		// This only clears the local flag. The Social user stays authenticated, but reports stop
		// until Login succeeds again.
		isLogined = false;
	}

	public void ReportScore(int localHighScore)
	{
		if (isLogined)
			Social.ReportScore(localHighScore, leaderboardId, success => { });
	}

	// Unlocks the achievement of the stage reached.
	public void ReportAchievementStage(int inStage)
	{
		// Stage 3 reports the achievement id "stage_3".
		ReportAchievement("stage_" + inStage);
	}

	// Unlocks the achievement of the princess level reached.
	public void ReportAchievementLevel(int princessLevel)
	{
		ReportAchievement("level_" + princessLevel);
	}

	void ReportAchievement(string inId)
	{
		if (isLogined)
			Social.ReportProgress(inId, 100.0, success => { });
	}

	public void ShowLeaderboard()
	{
		// Unlike the reports, this is not gated by isLogined.
		Social.ShowLeaderboardUI();
	}

	public void ShowAchievement()
	{
		Social.ShowAchievementsUI();
	}
}
