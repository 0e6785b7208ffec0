/*
 * Asset listing MoPub ad unit ids by ad format, the config that IAdManager.InitializeMoPub
 * receives; each MoPubAdUnit wraps one id string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    [CreateAssetMenu(fileName = "CGMoPubAdManagerConfig", menuName = "DalraVo/TransportLayer/Create MoPubAdManagerConfig", order = 0)]
    public class MoPubAdManagerConfig : ScriptableObject
    {
        public List<MoPubAdUnit> InterstitialAdUnits = new List<MoPubAdUnit>();
        public List<MoPubAdUnit> RewardedAdUnits = new List<MoPubAdUnit>();
        public List<MoPubAdUnit> BannerAdUnits = new List<MoPubAdUnit>();
        public List<MoPubAdUnit> RichMediaAdUnits = new List<MoPubAdUnit>();
    }

    /// <summary>
    /// Without Serializable, Unity would not save these entries in the asset's lists.
    /// </summary>
    [Serializable]
    public class MoPubAdUnit
    {
        public string id;
    }
}
