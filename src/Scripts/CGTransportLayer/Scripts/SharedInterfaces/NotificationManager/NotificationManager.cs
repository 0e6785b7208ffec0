/*
 * Keeps one subscribed flag in step with three inputs: whether Initialize has run, whether consent
 * is required and whether it was given. Every setter stores its input and calls
 * UpdateSubscription, so the calls can come in any order; consent given before Initialize takes
 * effect once Initialize runs.
 */
using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Push notification service. While user privacy consent is required, the device is subscribed to push
    /// notifications only once the user has given consent, and unsubscribed when it is taken back.
    /// </summary>
    public class NotificationManager
    {
        public event Action OnInitialized;

        NotificationManagerConfig config;
        bool isInitialized;
        bool requiresUserPrivacyConsent;
        bool userProvidedConsent;
        bool subscribed;

        public void Initialize(NotificationManagerConfig config)
        {
            // A second call is ignored: the first config stays and OnInitialized is not raised
            // again.
            if (isInitialized)
                return;

            this.config = config;
            isInitialized = true;
            TransportLayerLogger.Log("NotificationManager", "Initialized - appId : " + config.appId);

            // Subscribes now if consent is not required or was already given.
            UpdateSubscription();

            if (OnInitialized != null)
                OnInitialized();
        }

        public bool IsInitialized()
        {
            return isInitialized;
        }

        public void SetRequiresUserPrivacyConsent(bool required)
        {
            requiresUserPrivacyConsent = required;
            UpdateSubscription();
        }

        public void UserDidProvideConsent(bool consent)
        {
            userProvidedConsent = consent;
            UpdateSubscription();
        }

        void UpdateSubscription()
        {
            // Example: consent required and not yet given gives false; UserDidProvideConsent(true)
            // then gives true and subscribes. Before Initialize it is always false.
            bool allowed = isInitialized && (!requiresUserPrivacyConsent || userProvidedConsent);

            // Only changes are acted on, so repeated calls with the same inputs log nothing.
            if (allowed == subscribed)
                return;

            subscribed = allowed;

            if (subscribed)
                Debug.LogFormat("NotificationManager - subscribed to push notifications (appId : {0}, projectNumber : {1})", config.appId, config.projectNumber);
            else
                Debug.Log("NotificationManager - unsubscribed from push notifications");
        }
    }
}
