/*
 * Callers initialize each network with a MonoBehaviour container and its config, set the request
 * wait intervals, then request an ad unit by id, check whether it is ready and show it. Results
 * come back through the two show events as the ad unit id and an AdResult, with a second string
 * for rewarded videos. Banners can only be disabled through this interface.
 */
using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// The game's single entry to ads: banners, interstitials and rewarded videos over the MoPub and UnityAds managers.
    /// </summary>
    public interface IAdManager
    {
        event Action<string, AdResult> OnInterstitialShowEvent;
        event Action<string, string, AdResult> OnRewardedVideoShowEvent;

        void InitializeMoPub(MonoBehaviour container, MoPubAdManagerConfig moPubAdManagerConfig);
        void InitializeUnityAds(MonoBehaviour container, UnityAdsManagerConfig unityAdsManagerConfig);
        void SetUnityAdsStatus(bool enabled);
        void SetMopubStatus(bool enabled);
        void Restart();

        #region Banner

        void DisableBanner();

        #endregion

        #region Interstitial

        /// <summary>
        /// Takes an array of the shape of
        /// AdManagerParametersConfig.interstitialRequestWaitIntervals.
        /// </summary>
        void SetInterstitialParameters(int[] requestWaitIntervals);
        void RequestInterstitialAd(string adUnitId);
        void ShowInterstitialAd(string adUnitId);
        bool IsInterstitialReady(string adUnitId);
        void DisableInterstitial();
        bool IsInterstitialEnabled();

        #endregion

        #region Rewarded Video

        void SetRewardedVideoParameters(int[] requestWaitIntervals);
        void RequestRewardedVideo(string adUnitId);
        bool HasRewardedVideo(string adUnitId);
        void ShowRewardedVideo(string adUnitId, string from);

        #endregion
    }
}
