/*
 * Static ad helpers. The unit ids start empty and are assigned elsewhere. The result handlers
 * count finished interstitial and rewarded ads and send the new totals to analytics.
 * HasRewardedVideo reports a video only when a rewarded id is set and the ad manager has one
 * ready.
 */
using DalraVo.TransportLayer;
using UnityEngine;

public class AdUtilities
{
    public enum RewardedAd
    {
        RewardedSkin,
        TrySkin,
        StartStronger,
        Revive
    }

    public static string RewardedAdUnitId = string.Empty;
    public static string InterstitalAdUnitId = string.Empty;

    public static float LastAdShowTime = 0;

    public static void HandleInterstitialAdShow(string unitId, AdResult result)
    {
        // Updated for every interstitial result, not only for closes.
        LastAdShowTime = Time.time;

        // Only a CLOSE result counts as a shown interstitial.
        if (result == DalraVo.TransportLayer.AdResult.CLOSE)
        {
            DataManager.InterstitialAdCount++;

            AppTrackingAnalyticUtility.InterstitialAdCountEvent(DataManager.InterstitialAdCount);
            AnalyticUtility.SetInterstitialAdUserProperty(DataManager.InterstitialAdCount);
        }
    }

    public static void HandleRewardedAdShow(string unitId, string from, AdResult result)
    {
        // Only a REWARD result counts; closes or failures leave the count unchanged.
        if (result == DalraVo.TransportLayer.AdResult.REWARD)
        {
            DataManager.RewardedAdCount++;

            AppTrackingAnalyticUtility.RewardedAdCountEvent(DataManager.RewardedAdCount);
            AnalyticUtility.SetRewardedAdUserProperty(DataManager.RewardedAdCount);
        }
    }

    public static bool HasRewardedVideo()
    {
        // An unset id short-circuits, so the ad manager is never queried with it.
        return !RewardedAdUnitId.Equals(string.Empty) && TransportLayer.AdManager.HasRewardedVideo(RewardedAdUnitId);
    }
}
