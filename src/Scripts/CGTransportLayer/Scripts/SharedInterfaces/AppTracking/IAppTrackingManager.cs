/*
 * Interface for install and event tracking: Initialize takes the config, with OnInitialized and
 * IsInitialized beside it; events go out as a name with one value or with a dictionary of string
 * values.
 */
using System;
using System.Collections.Generic;

namespace DalraVo.TransportLayer
{
    public interface IAppTrackingManager
    {
        event Action OnInitialized;

        void Initialize(AppTrackingManagerConfig appTrackingManagerConfig);
        bool IsInitialized();
        void SetIsDebug(bool isDebug);
        void GetConversionData();
        void TrackEvent(string eventName, string eventValue);
        void TrackRichEvent(string eventName, Dictionary<string, string> eventValues);
        void SetDeviceTrackingDisabled(bool isDisabled);
        void StopTracking(bool isStopTracking);
    }
}
