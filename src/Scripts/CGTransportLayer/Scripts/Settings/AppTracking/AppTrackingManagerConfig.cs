using UnityEngine;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// App tracking settings handed to AppTrackingManager.Initialize; the managers read none of them.
    /// </summary>
    [CreateAssetMenu(fileName = "CGAppTrackingManagerConfig", menuName = "DalraVo/TransportLayer/Create AppTrackingManagerConfig", order = 8)]
    public class AppTrackingManagerConfig : ScriptableObject
    {
    }
}
