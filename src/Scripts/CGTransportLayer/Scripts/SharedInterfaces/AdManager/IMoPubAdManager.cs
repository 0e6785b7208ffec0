using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public interface IMoPubAdManager
    {
        void Initialize(MonoBehaviour container, string anyAdUnitId);
        bool IsSdkInitialized();
        void EnableLocationSupport(bool shouldUseLocation);
        void ReportApplicationOpen(string iTunesAppId = null);
        string GetSdkName();
        void SetStatus(bool enabled);
        void Restart();
        void RestartInterstitial();
        void RestartRewardedVideo();
        void RestartBanner();
        void SendAnalyticEvent(string eventName);

        #region Banner

        void SetupBanner(string[] bannerAdUnits);
        void CreateBanner(string adUnitId, AdPosition position, BannerType bannerType = BannerType.Size320x50);
        bool IsBannerReady(string adUnitId);
        bool IsBannerShown(string adUnitId);
        void ShowBanner(string adUnitId);
        void HideBanner(string adUnitId);
        void RefreshBanner(string adUnitId, string keywords);
        void DestroyBanner(string adUnitId);
        void DisableBanner();
        void EnableBanner(string[] bannerAdUnits);
        bool IsBannerEnabled();

        #endregion

        #region Interstitial

        event Action<string, AdResult> OnInterstitialShowEvent;

        void SetupInterstitial(string[] interstitialAdUnits);
        void SetInterstitialParameters(int[] requestWaitIntervals);
        void RequestInterstitialAd(string adUnitId);
        void ShowInterstitialAd(string adUnitId);
        bool IsInterstitialReady(string adUnitId);
        void DestroyInterstitialAd(string adUnitId);
        void DisableInterstitialAd();
        void EnableInterstitialAd(string[] interstitialAdUnits);
        bool IsInterstitialEnabled();

        #endregion

        #region Rewarded Video

        event Action<string, string, AdResult> OnRewardedVideoShowEvent;

        void SetupRewardedVideo(string[] rewardedAdUnits);
        void SetupRichMedia(string[] richMediaAdUnits);
        void SetRewardedVideoParameters(int[] requestWaitIntervals);
        void RequestRewardedVideo(string adUnitId);
        bool HasRewardedVideo(string adUnitId);
        List<Reward> GetAvailableRewards(string adUnitId);
        void SelectReward(string adUnitId, Reward selectedReward);
        void ShowRewardedVideo(string adUnitId, string from);

        #endregion
    }
}
