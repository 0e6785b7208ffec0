/*
 * Asset with the cross-promotion key, secret and build number that
 * ICrossPromotionManager.Initialize receives; the tooltips ask for 32 characters, which nothing
 * here checks.
 */
using UnityEngine;

namespace DalraVo.TransportLayer
{
    [CreateAssetMenu(fileName = "CGCrossPromotionConfig", menuName = "DalraVo/TransportLayer/Create CrossPromotionConfig", order = 3)]
    public class CrossPromotionConfig : ScriptableObject
    {
        [Tooltip("32 characters")]
        public string API_KEY;
        [Tooltip("32 characters")]
        public string API_SECRET;
        public int BUILD;
    }
}
