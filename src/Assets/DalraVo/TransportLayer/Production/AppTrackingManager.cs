using System;
using System.Collections.Generic;

namespace DalraVo.TransportLayer.Production
{
  public class AppTrackingManager : IAppTrackingManager
  {
    private bool isInitialized;

    public event Action OnInitialized;

    /// <summary>
    /// Initialize AppTracking Manager.
    /// </summary>
    /// <param name="appTrackingManagerConfig"></param>
    public void Initialize(AppTrackingManagerConfig appTrackingManagerConfig)
    {
    }

    public bool IsInitialized()
    {
      return isInitialized;
    }

    /// <summary>
    /// Set this if your app is in debug mode.
    /// </summary>
    /// <param name="isDebug"></param>
    public void SetIsDebug(bool isDebug)
    {
    }

    public void GetConversionData()
    {
    }

    /// <summary>
    /// Tracks a new event. Requires App Tracking Manager initialization.
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="eventValue"></param>
    public void TrackEvent(string eventName, string eventValue)
    {
      // The name and value are joined by a hyphen, e.g. "level_complete" and "3" become
      // "level_complete-3".
      Log($"{eventName}-{eventValue}");
    }

    /// <summary>
    /// Tracks a new custom rich event. Requires App Tracking Manager initialization.
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="eventValues"></param>
    public void TrackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
      // Only the name is logged. The entries in eventValues are not part of the log text.
      Log($"{eventName}");
    }

    public void SetDeviceTrackingDisabled(bool isDisabled)
    {
    }

    public void StopTracking(bool isStopTracking)
    {
    }

    private void Log(string log)
    {
    }
  }
}
