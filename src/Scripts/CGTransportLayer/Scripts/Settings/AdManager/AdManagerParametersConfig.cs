/*
 * Asset of default ad settings, created from the DalraVo/TransportLayer menu; the arrays have the
 * type that IAdManager's SetInterstitialParameters and SetRewardedVideoParameters take, and the
 * flags match SetUnityAdsStatus and SetMopubStatus.
 */
using UnityEngine;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Ad request parameters; overwritten by the remote settings (RemoteSettingsManager.LoadVariables).
    /// </summary>
    [CreateAssetMenu(fileName = "CGAdManagerParametersConfig", menuName = "DalraVo/TransportLayer/Create AdManagerParametersConfig", order = 2)]
    public class AdManagerParametersConfig : ScriptableObject
    {
        public int[] interstitialRequestWaitIntervals = { 1, 15, 30 };
        public int[] rewardedRequestWaitIntervals = { 1, 15, 30 };
        public bool unityAdsEnabled;
        public bool mopubEnabled = true;
    }
}
