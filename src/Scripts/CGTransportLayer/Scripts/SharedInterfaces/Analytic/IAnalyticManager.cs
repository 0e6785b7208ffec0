/*
 * Interface for sending analytic events and for setting custom dimensions and user properties.
 * SendEvent has four overloads: a name with optional target platforms, a name with a value, and a
 * label with a parameter dictionary, with or without a value. OnApplicationPause takes Unity's
 * pause flag.
 */
using System.Collections.Generic;

namespace DalraVo.TransportLayer
{
    public interface IAnalyticManager
    {
        void Initialize();
        bool IsInitialized();
        void EnableAnalytics();
        void DisableAnalytics();
        bool IsEnabled();

        /// <summary>
        /// With no platforms given, params passes an empty array, not null.
        /// </summary>
        void SendEvent(string eventName, params AnalyticPlatform[] platforms);
        void SendEvent(string eventName, float value);
        void SendEvent(string label, Dictionary<string, object> parameters);
        void SendEvent(string label, Dictionary<string, object> parameters, float value);

        void SetCustomDimension(string label, int value, Dictionary<string, int> dimension);
        void SetCustomDimension01(int value, Dictionary<string, int> dimension);
        void SetCustomDimension02(int value, Dictionary<string, int> dimension);
        void SetCustomDimension03(int value, Dictionary<string, int> dimension);

        void SetUserProperty(string propertyLabel, int value, List<int> valueList);
        void SetUserProperty(string propertyLabel, string value);

        void OnApplicationPause(bool paused);
    }
}
