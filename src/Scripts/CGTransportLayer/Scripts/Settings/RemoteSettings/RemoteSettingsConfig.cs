/*
 * Editor asset naming the remote settings key, plus the encrypted default used when that key is
 * missing or empty.
 */
using UnityEngine;

namespace DalraVo.TransportLayer
{
    [CreateAssetMenu(fileName = "CGRemoteSettingsConfig", menuName = "DalraVo/TransportLayer/Create RemoteSettingsConfig", order = 5)]
    public class RemoteSettingsConfig : ScriptableObject
    {
        public string remoteSettingsKey;
        public string defaultSettings;
    }
}
