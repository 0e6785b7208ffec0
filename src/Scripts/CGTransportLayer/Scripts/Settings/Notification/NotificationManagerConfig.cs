/*
 * Editor asset holding the app id and project number that InitializeNotificationManager passes to
 * the notification manager.
 */
using UnityEngine;

namespace DalraVo.TransportLayer
{
    [CreateAssetMenu(fileName = "CGNotificationManagerConfig", menuName = "DalraVo/TransportLayer/Create NotificationManagerConfig", order = 4)]
    public class NotificationManagerConfig : ScriptableObject
    {
        public string appId;
        public string projectNumber;
    }
}
