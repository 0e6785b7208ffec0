/*
 * Holds the GDPR server key and three request timeouts in seconds, in a ScriptableObject asset
 * made from the DalraVo editor menu.
 */
using UnityEngine;

namespace DalraVo.GDPRService
{
    /// <summary>
    /// GDPR server key and request timeouts, in seconds.
    /// </summary>
    [CreateAssetMenu(fileName = "GDPRConfig", menuName = "DalraVo/GDPRService/Create GDPRConfig")]
    public class GDPRConfig : ScriptableObject
    {
        public string apiKey;

        [Tooltip("Compliancy check at start")]
        public int compliancyTimeout = 5;

        [Tooltip("Privacy policy and terms check before a dialog opens")]
        public int minimumTimeout = 3;

        [Tooltip("Consent and data requests")]
        public int updateTimeout = 10;
    }
}
