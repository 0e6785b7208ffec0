/*
 * Editor asset holding the Apple app id; Awake passes this config to the RatingSystem constructor.
 */
using UnityEngine;

namespace DalraVo.TransportLayer
{
    [CreateAssetMenu(fileName = "CGRatingSystemConfig", menuName = "DalraVo/TransportLayer/Create RatingSystemConfig", order = 6)]
    public class RatingSystemConfig : ScriptableObject
    {
        public string appleAppID;
    }
}
