// Stand-in for the MoPub Unity SDK (MoPubBase, MoPubAndroid, MoPub, MoPubManager): no ad network is reached.
// Every ad unit that is requested loads at once, a shown interstitial is dismissed at once, and a shown rewarded
// video plays to its end and pays its reward; the SDK's events tell the game so, as MoPubManager's events do.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoPubBase
{
    public enum AdPosition { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter, BottomRight }

    public struct Reward
    {
        public string Label;
        public int Amount;
    }

    public static string SdkName => "MoPub stand-in";

    public static bool IsSdkInitialized { get; protected set; }
}

public class MoPubAndroid : MoPubBase
{
    static readonly HashSet<string> loadedInterstitials = new HashSet<string>();
    static readonly HashSet<string> loadedRewardedVideos = new HashSet<string>();
    static readonly Dictionary<string, Reward> selectedRewards = new Dictionary<string, Reward>();
    static readonly Reward defaultReward = new Reward { Label = "reward", Amount = 1 };

    public static void InitializeSdk(string anyAdUnitId)
    {
        IsSdkInitialized = true;
        MoPubManager.SdkInitialized(anyAdUnitId);
    }

    public static void EnableLocationSupport(bool shouldUseLocation) { }

    public static void ReportApplicationOpen(string iTunesAppId = null) { }

    public static void LoadBannerPluginsForAdUnits(string[] bannerAdUnitIds) { }

    public static void LoadInterstitialPluginsForAdUnits(string[] interstitialAdUnitIds) { }

    public static void LoadRewardedVideoPluginsForAdUnits(string[] rewardedVideoAdUnitIds) { }

    // ---- banners: there is no screen, so a created banner is loaded and "shown" without drawing ----

    public static void CreateBanner(string adUnitId, AdPosition position) => MoPubManager.AdLoaded(adUnitId, 50f);

    /// <summary>
    /// Does nothing in this stub, unlike the SDK, which shows or hides the banner according to
    /// shouldShow.
    /// </summary>
    public static void ShowBanner(string adUnitId, bool shouldShow) { }

    /// <summary>
    /// keywords and userDataKeywords are ignored in this stub, whereas the SDK sends them with the
    /// banner request.
    /// </summary>
    public static void RefreshBanner(string adUnitId, string keywords, string userDataKeywords = "") => MoPubManager.AdLoaded(adUnitId, 50f);

    public static void DestroyBanner(string adUnitId) { }

    // ---- interstitials ----

    public static void RequestInterstitialAd(string adUnitId)
    {
        loadedInterstitials.Add(adUnitId);
        MoPubManager.InterstitialLoaded(adUnitId);
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        if (!loadedInterstitials.Remove(adUnitId))
        {
            Debug.Log("MoPub - interstitial not loaded: " + adUnitId);
            return;
        }
        MoPubManager.InterstitialShown(adUnitId);
        MoPubManager.InterstitialDismissed(adUnitId);
    }

    // ---- rewarded videos ----

    public static void RequestRewardedVideo(string adUnitId)
    {
        loadedRewardedVideos.Add(adUnitId);
        MoPubManager.RewardedVideoLoaded(adUnitId);
    }

    public static bool HasRewardedVideo(string adUnitId) => loadedRewardedVideos.Contains(adUnitId);

    /// <summary>
    /// Always the one fixed reward in this stub, whatever the ad unit; the SDK returns the rewards
    /// offered by the loaded ad unit.
    /// </summary>
    public static List<Reward> GetAvailableRewards(string adUnitId) => new List<Reward> { defaultReward };

    public static void SelectReward(string adUnitId, Reward selectedReward) => selectedRewards[adUnitId] = selectedReward;

    public static void ShowRewardedVideo(string adUnitId)
    {
        if (!loadedRewardedVideos.Remove(adUnitId))
        {
            MoPubManager.RewardedVideoFailedToPlay(adUnitId, "no ad loaded");
            return;
        }
        var reward = selectedRewards.TryGetValue(adUnitId, out var selected) ? selected : defaultReward;
        MoPubManager.RewardedVideoShown(adUnitId);
        MoPubManager.RewardedVideoReceivedReward(adUnitId, reward.Label, reward.Amount);
        MoPubManager.RewardedVideoClosed(adUnitId);
    }
}

public class MoPub : MoPubAndroid { }

/// <summary>The SDK's events, raised by MoPubAndroid.</summary>
public class MoPubManager : MonoBehaviour
{
    public static event Action<string> OnSdkInitializedEvent;

    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string, string> OnAdFailedEvent;
    public static event Action<string> OnAdClickedEvent;
    public static event Action<string> OnAdExpandedEvent;
    public static event Action<string> OnAdCollapsedEvent;

    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialShownEvent;
    public static event Action<string> OnInterstitialClickedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnInterstitialExpiredEvent;

    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent;
    public static event Action<string> OnRewardedVideoExpiredEvent;
    public static event Action<string> OnRewardedVideoShownEvent;
    public static event Action<string> OnRewardedVideoClickedEvent;
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;
    public static event Action<string> OnRewardedVideoLeavingApplicationEvent;

    internal static void SdkInitialized(string adUnitId) => OnSdkInitializedEvent?.Invoke(adUnitId);
    internal static void AdLoaded(string adUnitId, float height) => OnAdLoadedEvent?.Invoke(adUnitId, height);
    internal static void InterstitialLoaded(string adUnitId) => OnInterstitialLoadedEvent?.Invoke(adUnitId);
    internal static void InterstitialShown(string adUnitId) => OnInterstitialShownEvent?.Invoke(adUnitId);
    internal static void InterstitialDismissed(string adUnitId) => OnInterstitialDismissedEvent?.Invoke(adUnitId);
    internal static void RewardedVideoLoaded(string adUnitId) => OnRewardedVideoLoadedEvent?.Invoke(adUnitId);
    internal static void RewardedVideoShown(string adUnitId) => OnRewardedVideoShownEvent?.Invoke(adUnitId);
    internal static void RewardedVideoFailedToPlay(string adUnitId, string error) => OnRewardedVideoFailedToPlayEvent?.Invoke(adUnitId, error);
    internal static void RewardedVideoReceivedReward(string adUnitId, string label, float amount) => OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, label, amount);
    internal static void RewardedVideoClosed(string adUnitId) => OnRewardedVideoClosedEvent?.Invoke(adUnitId);
}
