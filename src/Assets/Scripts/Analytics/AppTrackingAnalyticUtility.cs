/*
 * Sends the game's install-attribution events through TransportLayer.AppTrackingManager. Each
 * counter method passes a fixed event name with its number as a decimal string. The two share
 * methods send the same "share" rich event, told apart only by their content_type value. A
 * PlayerPrefs int flag records whether tracking has been initialized on this device.
 */
using System.Collections.Generic;
using DalraVo.TransportLayer;
using UnityEngine;

/// <summary>
/// The game's app tracking (install attribution) events, handed to TransportLayer.AppTrackingManager.
/// </summary>
public static class AppTrackingAnalyticUtility
{
    private const string AppTrackingInitializedFirstTimeKey = "AppTrackingInitializedFirstTime";

    /// <summary>
    /// Whether app tracking has been initialized once on this device (the starting values are sent then).
    /// </summary>
    public static bool IsAppTrackingInitializedFirstTime
    {
        get
        {
            // A key that was never written reads as 0, so a fresh install reports false.
            return PlayerPrefs.GetInt(AppTrackingInitializedFirstTimeKey, 0) == 1;
        }
        set
        {
            // Stored as 1 or 0, matching the == 1 test in the getter.
            PlayerPrefs.SetInt(AppTrackingInitializedFirstTimeKey, value ? 1 : 0);
        }
    }

    public static void AppSessionEvent()
    {
        // The number sent comes from SessionCounter.SessionCount, not from a parameter.
        TransportLayer.AppTrackingManager.TrackEvent("app_session", SessionCounter.SessionCount.ToString());
    }

    public static void AppTimeEvent(int minutes)
    {
        TransportLayer.AppTrackingManager.TrackEvent("app_time", minutes.ToString());
    }

    public static void ActiveDayEvent(int days)
    {
        TransportLayer.AppTrackingManager.TrackEvent("active_day", days.ToString());
    }

    public static void TotalPlayCountEvent(int totalPlayCount)
    {
        TransportLayer.AppTrackingManager.TrackEvent("total_play_count", totalPlayCount.ToString());
    }

    public static void InterstitialAdCountEvent(int interstitialAdCount)
    {
        TransportLayer.AppTrackingManager.TrackEvent("interstitial_ad_count", interstitialAdCount.ToString());
    }

    public static void RewardedAdCountEvent(int rewardedAdCount)
    {
        TransportLayer.AppTrackingManager.TrackEvent("rewarded_ad_count", rewardedAdCount.ToString());
    }

    public static void ShareScreenshotEvent()
    {
        // A rich event carries a parameter dictionary rather than a single value string.
        TransportLayer.AppTrackingManager.TrackRichEvent("share", new Dictionary<string, string> { { "content_type", "screenshot" } });
    }

    public static void ShareSkinEvent()
    {
        TransportLayer.AppTrackingManager.TrackRichEvent("share", new Dictionary<string, string> { { "content_type", "skin" } });
    }
}
