/*
 * Defines the JsonUtility shape of the decrypted remote settings, which carry ad parameters per
 * platform. RemoteSettingsManager parses into these types and copies the values into the ad
 * parameter config.
 */
using DalraVo.Security;
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace DalraVo.TransportLayer
{
    [System.Serializable]
    public class RemoteSettingsData
    {
        /// <summary>
        /// Initialized so that a RemoteSettingsData built with new already holds default ad values.
        /// </summary>
        public AdManagerRemoteData adManager = new AdManagerRemoteData();
    }

    [System.Serializable]
    public class AdManagerRemoteData
    {
        public bool unityAdsEnabledForAndroid;
        public bool unityAdsEnabledForIOS;
        /// <summary>
        /// New instances carry this default list, and LoadVariables copies it into the ad config
        /// unchanged.
        /// </summary>
        public int[] interstitialRequestWaitIntervals = { 1, 15, 30 };
        public int[] rewardedRequestWaitIntervals = { 1, 15, 30 };
        public bool mopubEnabledForAndroid = true;
        public bool mopubEnabledForIOS = true;

        public AdManagerRemoteData(int[] interstitialRequestWaitIntervals, int[] rewardedRequestWaitIntervals,
            bool mopubEnabledForAndroid, bool mopubEnabledForIOS, bool unityAdsEnabledForAndroid, bool unityAdsEnabledForIOS)
        {
            this.interstitialRequestWaitIntervals = interstitialRequestWaitIntervals;
            this.rewardedRequestWaitIntervals = rewardedRequestWaitIntervals;
            this.unityAdsEnabledForAndroid = unityAdsEnabledForAndroid;
            this.unityAdsEnabledForIOS = unityAdsEnabledForIOS;
            this.mopubEnabledForAndroid = mopubEnabledForAndroid;
            this.mopubEnabledForIOS = mopubEnabledForIOS;
        }

        /// <summary>
        /// Keeps the field initializer defaults, so the MoPub flags start true and the Unity Ads
        /// flags start false.
        /// </summary>
        public AdManagerRemoteData()
        {
        }
    }
}
