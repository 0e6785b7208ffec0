/*
 * Static helpers that send leaderboard display and score reports through
 * TransportLayer.SocialPlatformManager. ShowLeaderboard signs in first when needed, and it opens
 * the leaderboards only after a successful sign-in. The three Send methods each report to one
 * leaderboard id. They do so only if the player is already signed in; otherwise the score is
 * dropped and not retried.
 */
using System;
using DalraVo.TransportLayer;

public static class SocialPlatformUtilities
{
    public static readonly string leaderboardTotalVictories = "LEADERBOARD_TOTAL_VICTORIES_ID";
    public static readonly string leaderboardBestVictoryTime = "LEADERBOARD_BEST_VICTORY_TIME_ID";
    public static readonly string leaderboardTotalKills = "LEADERBOARD_TOTAL_KILLS_ID";
    
    /// <summary>
    /// The sign-in callback delegate is created on first use and cached here. Later sign-in
    /// requests reuse the same delegate instance instead of allocating a new one each call.
    /// </summary>
    private static Action<bool> authenticateCallback;

    public static void ShowLeaderboard()
    {
        if (!TransportLayer.SocialPlatformManager.IsAuthenticated)
        {
            // On failure the callback receives false, does nothing, and no error is shown.
            TransportLayer.SocialPlatformManager.Authenticate(authenticateCallback ?? (authenticateCallback = SocialPlatformManager_AuthenticateCallback));
        }
        else
        {
            SocialPlatformManager_AuthenticateCallback(true);
        }
    }

    private static void SocialPlatformManager_AuthenticateCallback(bool success)
    {
        if (success)
        {
            TransportLayer.SocialPlatformManager.ShowLeaderboards();
        }
    }

    /// <summary>
    /// Each Send method skips reporting silently while the player is not signed in.
    /// </summary>
    public static void SendTotalVictories(int totalVictories)
    {
        if (TransportLayer.SocialPlatformManager.IsAuthenticated)
        {
            TransportLayer.SocialPlatformManager.ReportScore(totalVictories, leaderboardTotalVictories);
        }
    }

    public static void SendBestVictoryTime(int victoryTime)
    {
        if (TransportLayer.SocialPlatformManager.IsAuthenticated)
        {
            TransportLayer.SocialPlatformManager.ReportScore(victoryTime, leaderboardBestVictoryTime);
        }
    }

    public static void SendTotalKills(int totalKills)
    {
        if (TransportLayer.SocialPlatformManager.IsAuthenticated)
        {
            TransportLayer.SocialPlatformManager.ReportScore(totalKills, leaderboardTotalKills);
        }
    }
}
