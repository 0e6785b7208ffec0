/*
 * Stands in for the ad-manager interface without calling any ad SDK: initialization, requests and
 * parameter setters only log, and readiness checks report true unless a disable flag says
 * otherwise. Banner state lives in three flags shared by every ad unit id, which the create, show,
 * hide, destroy and enable calls toggle. Interstitial and rewarded show calls raise their result
 * events at once, within the call. Only the two status setters reach the static MoPub and UnityAds
 * managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;

namespace DalraVo.TransportLayer.Development {
  public class AdManager : IAdManager {
    /// <summary>
    /// Shared by every AdManager instance; in this class it is reached only through SetMopubStatus.
    /// </summary>
    public static MoPubAdManager MoPubAdManager = new MoPubAdManager();

    /// <summary>
    /// Shared by every AdManager instance; in this class it is reached only through
    /// SetUnityAdsStatus.
    /// </summary>
    public static UnityAdsManager UnityAdsManager = new UnityAdsManager();

    /// <summary>
    /// These four id arrays stay null until InitializeMoPub fills them.
    /// </summary>
    private string[] interstitialMoPubAdUnits;

    private string[] rewardedVideoMoPubAdUnits;

    private string[] bannerMoPubAdUnits;

    private string[] rewardedRichMediaMoPubAdUnits;

    /// <summary>
    /// Kept apart from the ready and shown flags: DisableBanner and EnableBanner change neither of
    /// them.
    /// </summary>
    private bool isBannerEnabled = true;

    /// <summary>
    /// One flag for all banners, so the adUnitId passed to the banner methods never selects a
    /// banner.
    /// </summary>
    private bool isBannerReady = false;

    private bool isBannerShown = false;

    public event Action<string, AdResult> OnInterstitialShowEvent;

    /// <summary>
    /// Whole seconds since startup at the last interstitial show; for example, a Time.time of 12.7
    /// is stored as 12.
    /// </summary>
    private int interstitialCycleStartTime = 0;

    private int minShowTime = 0;

    private int[] rewardedRequestIntervals = new int[1];

    private float minPlayTime = 0;

    private bool isInterstitialDisabled = false;

    public event Action<string, string, AdResult> OnRewardedVideoShowEvent;

    private string rewardedShowFrom = null;

    public AdManager() {
      Log("AdManager created");
    }

    public void InitializeMoPub(MonoBehaviour container, MoPubAdManagerConfig moPubAdManagerConfig) {
      Log("Initialize MoPub SDK");
      // Each config entry maps to its id in the same order, and an empty config list gives an
      // empty array.
      interstitialMoPubAdUnits = moPubAdManagerConfig.InterstitialAdUnits.Select((l) => l.id).ToArray<string>();
      rewardedVideoMoPubAdUnits = moPubAdManagerConfig.RewardedAdUnits.Select((l) => l.id).ToArray<string>();
      bannerMoPubAdUnits = moPubAdManagerConfig.BannerAdUnits.Select((l) => l.id).ToArray<string>();
      rewardedRichMediaMoPubAdUnits = moPubAdManagerConfig.RichMediaAdUnits.Select((l) => l.id).ToArray<string>();
    }

    public bool IsMoPubSdkInitialized() {
      // Reports true even before InitializeMoPub has run.
      return true;
    }

    public void InitializeUnityAds(MonoBehaviour container, UnityAdsManagerConfig unityAdsManagerConfig) {
      Log("Initialize UnityAds SDK");
    }

    public bool IsUnityAdsSdkInitialized() {
      return true;
    }

    public void SetUnityAdsStatus(bool enabled) {
      UnityAdsManager.SetStatus(enabled);
    }

    public void SetMopubStatus(bool enabled) {
      MoPubAdManager.SetStatus(enabled);
    }

    public void ReportApplicationOpen(string iTunesAppId = null) {
      Log("Report application open - iTunesAppId : " + iTunesAppId);
    }

    public void Restart() {
      Log("Restart");
    }

    public void CreateBanner(string adUnitId, AdPosition position, BannerType bannerType = BannerType.Size320x50) {
      Log("Create banner - adUnitId : " + adUnitId);
      // Creating marks the banner both ready and shown, so no ShowBanner call is needed; position
      // and bannerType are ignored.
      isBannerReady = true;
      isBannerShown = true;
    }

    public bool IsBannerReady(string adUnitId) {
      return isBannerReady;
    }

    public bool IsBannerShown(string adUnitId) {
      return isBannerShown;
    }

    public void ShowBanner(string adUnitId) {
      Log("Show banner - adUnitId : " + adUnitId);
      isBannerShown = true;
    }

    public void HideBanner(string adUnitId) {
      Log("Hide banner - adUnitId : " + adUnitId);
      // isBannerReady stays set, so a later ShowBanner shows it again; only DestroyBanner clears
      // both flags.
      isBannerShown = false;
    }

    public void DestroyBanner(string adUnitId) {
      Log("Destroy banner - adUnitId : " + adUnitId);
      isBannerReady = false;
      isBannerShown = false;
    }

    public void DisableBanner() {
      Log("Disable banner");
      isBannerEnabled = false;
    }

    public void EnableBanner() {
      Log("Enable banner");
      isBannerEnabled = true;
    }

    public bool IsBannerEnabled() {
      return isBannerEnabled;
    }

    public void SetInterstitialParameters(int[] requestWaitIntervals) {
      Log("Set interstitial parameters");
    }

    public void RequestInterstitialAd(string adUnitId) {
      Log("Request interstitial ad - adUnitId : " + adUnitId);
    }

    public void ShowInterstitialAd(string adUnitId) {
      // While disabled, the call returns without raising OnInterstitialShowEvent, so no CLOSE
      // result arrives.
      if (isInterstitialDisabled) {
        return;
      }
      Log("Show interstitial ad");
      interstitialCycleStartTime = (int)Time.time;
      if (OnInterstitialShowEvent != null) {
        // CLOSE is reported within this call, before ShowInterstitialAd returns.
        OnInterstitialShowEvent(adUnitId, AdResult.CLOSE);
      }
    }

    public bool IsInterstitialReady(string adUnitId) {
      if (isInterstitialDisabled) {
        return false;
      }
      return true;
    }

    public void DestroyInterstitialAd(string adUnitId) {
      Log("Destroy interstitial ad - adUnitId : " + adUnitId);
    }

    public void DisableInterstitial() {
      Log("Disable interstitial ad");
      isInterstitialDisabled = true;
    }

    public void EnableInterstitial() {
      Log("Enable interstitial ad");
      isInterstitialDisabled = false;
    }

    public bool IsInterstitialEnabled() {
      Log("is interstitial enabled");
      return !isInterstitialDisabled;
    }

    public void SetRewardedVideoParameters(int[] requestWaitIntervals) {
      Log("Set rewarded video parameters");
    }

    public void RequestRewardedVideo(string adUnitId) {
      Log("Request rewarded video - adUnitId : " + adUnitId);
    }

    /// <summary>
    /// Reports a video for any adUnitId, whether or not RequestRewardedVideo was called.
    /// </summary>
    public bool HasRewardedVideo(string adUnitId) {
      return true;
    }

    public List<Reward> GetAvailableRewards(string adUnitId) {
      Log("Get available rewards - adUnitId : " + adUnitId);
      List<Reward> availableRewards = new List<Reward>();
      // A single placeholder reward with an Amount of 0.
      availableRewards.Add(new Reward {
        Label = "test",
        Amount = 0
      });
      return availableRewards;
    }

    public void SelectReward(string adUnitId, Reward selectedReward) {
      Log("Select reward - adUnitId : " + adUnitId);
      Log("SelectReward -> adUnitId : "
      + adUnitId
      + " - selectedRewardLabel : "
      + selectedReward.Label
      + " - selectedRewardAmount : "
      + selectedReward.Amount);
    }

    public void ShowRewardedVideo(string adUnitId, string from) {
      Log("Show rewarded video - adUnitId : " + adUnitId);
      if (OnRewardedVideoShowEvent != null) {
        // The int overload of Range returns 0 to 99, so values 0 to 10 (11 of 100) give ERROR and
        // the other 89 give REWARD; from is passed through unchanged.
        OnRewardedVideoShowEvent(adUnitId, from, UnityEngine.Random.Range(0, 100) <= 10 ? AdResult.ERROR : AdResult.REWARD);
      }
    }

    /// <summary>
    /// The body is empty, so every Log call in this class writes nothing.
    /// </summary>
    private void Log(string log) {
    }
  }
}
