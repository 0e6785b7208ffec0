/*
 * Fans analytics calls out to three handler objects (GameAnalytics, Facebook, Firebase), choosing
 * the targets by platform argument or by the overload called. The handlers are static, so every
 * AnalyticManager instance shares them, while the enabled and initialized flags belong to each
 * instance. Every forwarding method checks both flags first, and both start false, so nothing is
 * sent until Initialize and EnableAnalytics have both been called, in either order.
 */
using System.Collections.Generic;

namespace DalraVo.TransportLayer.Production
{
  /// <summary>
  /// Implement Analytics Manager to send Generic events.
  /// </summary>
  public class AnalyticManager : IAnalyticManager
  {
    /// <summary>
    /// Shared by every instance, so calling Initialize on any instance initializes these same
    /// handlers again.
    /// </summary>
    public static GameAnalyticsHandler gameAnalyticsHandler = new GameAnalyticsHandler();
    public static FirebaseAnalyticsHandler firebaseAnalyticsHandler = new FirebaseAnalyticsHandler();
    public static FacebookAnalyticsHandler facebookAnalyticsHandler = new FacebookAnalyticsHandler();

    private bool isEnabled;
    private bool isInitialized;

    public void Initialize()
    {
      gameAnalyticsHandler.Initialize();
      facebookAnalyticsHandler.Initialize();
      firebaseAnalyticsHandler.Initialize();
      // Set only after all three handlers return, so if one of them throws, the flag stays false
      // and every send stays blocked.
      isInitialized = true;
    }

    public bool IsInitialized()
    {
      return isInitialized;
    }

    public void EnableAnalytics()
    {
      isEnabled = true;
    }

    /// <summary>
    /// Leaves isInitialized untouched, so calling EnableAnalytics later resumes sending without
    /// another Initialize.
    /// </summary>
    public void DisableAnalytics()
    {
      isEnabled = false;
    }

    public bool IsEnabled()
    {
      return isEnabled;
    }

    /// <summary>
    /// Each string received represents an event name to be pushed in the head analytics framework.
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="platforms"></param>
    public void SendEvent(string eventName, params AnalyticPlatform[] platforms)
    {
      if (isEnabled && isInitialized)
      {
        // Sends once per array entry, in array order: an empty array sends nothing, and a repeated
        // platform such as (Firebase, Firebase) reaches Firebase twice. Values matching none of
        // the three branches are skipped.
        foreach (var platform in platforms)
        {
          if (platform == AnalyticPlatform.GameAnalytics) gameAnalyticsHandler.SendEvent(eventName);
          else if (platform == AnalyticPlatform.Facebook) facebookAnalyticsHandler.SendEvent(eventName);
          else if (platform == AnalyticPlatform.Firebase) firebaseAnalyticsHandler.SendEvent(eventName);
        }
      }
    }

    /// <summary>
    /// A numeric value goes to GameAnalytics only, whatever platforms the caller has in mind.
    /// </summary>
    public void SendEvent(string eventName, float value)
    {
      if (isEnabled && isInitialized)
      {
        gameAnalyticsHandler.SendEvent(eventName, value);
      }
    }

    /// <summary>
    /// Parameterised events go to Firebase and then Facebook, never to GameAnalytics.
    /// </summary>
    public void SendEvent(string label, Dictionary<string, object> parameters, float value)
    {
      if (isEnabled && isInitialized)
      {
        firebaseAnalyticsHandler.SendEvent(label, parameters, value);
        facebookAnalyticsHandler.SendEvent(label, parameters, value);
      }
    }

    public void SendEvent(string label, Dictionary<string, object> parameters)
    {
      if (isEnabled && isInitialized)
      {
        firebaseAnalyticsHandler.SendEvent(label, parameters);
        // No Facebook overload takes exactly two arguments, so this call binds to the
        // three-argument overload with its value left null.
        facebookAnalyticsHandler.SendEvent(label, parameters);
      }
    }

    /// <summary>
    /// The labelled dimension goes to Firebase, while the numbered variants below go to
    /// GameAnalytics.
    /// </summary>
    public void SetCustomDimension(string label, int value, Dictionary<string, int> dimension)
    {
      if (isEnabled && isInitialized)
      {
        firebaseAnalyticsHandler.SetCustomDimension(label, value, dimension);
      }
    }

    public void SetCustomDimension01(int value, Dictionary<string, int> dimension)
    {
      if (isEnabled && isInitialized)
      {
        gameAnalyticsHandler.SetCustomDimension01(value, dimension);
      }
    }

    public void SetCustomDimension02(int value, Dictionary<string, int> dimension)
    {
      if (isEnabled && isInitialized)
      {
        gameAnalyticsHandler.SetCustomDimension02(value, dimension);
      }
    }

    public void SetCustomDimension03(int value, Dictionary<string, int> dimension)
    {
      if (isEnabled && isInitialized)
      {
        gameAnalyticsHandler.SetCustomDimension03(value, dimension);
      }
    }

    /// <summary>
    /// User properties reach Firebase only.
    /// </summary>
    public void SetUserProperty(string propertyLabel, int value, List<int> valueList)
    {
      if (isEnabled && isInitialized)
      {
        firebaseAnalyticsHandler.SetUserProperty(propertyLabel, value, valueList);
      }
    }

    public void SetUserProperty(string propertyLabel, string value)
    {
      if (isEnabled && isInitialized)
      {
        firebaseAnalyticsHandler.SetUserProperty(propertyLabel, value);
      }
    }

    /// <summary>
    /// Pause changes reach only the Facebook handler and are dropped while analytics is disabled or
    /// uninitialized.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
      if (isEnabled && isInitialized)
      {
        facebookAnalyticsHandler.OnApplicationPause(paused);
      }
    }
  }

  public class FacebookAnalyticsHandler
  {
    public void Initialize()
    {
    }
    private void InitCallback()
    {
    }

    public void SendEvent(string eventName)
    {
    }
    /// <summary>
    /// The optional nullable value lets this single overload serve calls both with and without a
    /// value.
    /// </summary>
    public void SendEvent(string label, Dictionary<string, object> parameters, float? value = null)
    {
    }
    public void OnApplicationPause(bool paused)
    {
    }
  }

  public class FirebaseAnalyticsHandler
  {
    private bool _initialized = false;

    public void Initialize()
    {
    }

    public void SendEvent(string eventName)
    {
    }

    public void SendEvent(string label, Dictionary<string, object> parameters, float value)
    {
    }

    public void SendEvent(string label, Dictionary<string, object> parameters)
    {
    }
    public void SetUserProperty(string propertyLabel, int value, List<int> valueList)
    {
    }
    public void SetUserProperty(string propertyLabel, string value)
    {
    }
    public void SetCustomDimension(string label, int value, Dictionary<string, int> dimension)
    {
    }
  }

  public class GameAnalyticsHandler
  {
    public void Initialize()
    {
    }

    private void CreateGameAnalyticsObject()
    {
    }

    public void SendEvent(string eventName)
    {
    }

    public void SendEvent(string eventName, float value)
    {
    }

    public void SetCustomDimension01(int value, Dictionary<string, int> dimension)
    {
    }
    public void SetCustomDimension02(int value, Dictionary<string, int> dimension)
    {
    }
    public void SetCustomDimension03(int value, Dictionary<string, int> dimension)
    {
    }
  }
}
