using UnityEngine;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// UnityAds settings handed to AdManager.InitializeUnityAds; the AdManager in use reads none of them.
    /// </summary>
    [CreateAssetMenu(fileName = "CGUnityAdsManagerConfig", menuName = "DalraVo/TransportLayer/Create UnityAdsManagerConfig", order = 1)]
    public class UnityAdsManagerConfig : ScriptableObject
    {
    }
}
