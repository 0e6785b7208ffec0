using System;
using UnityEngine;
using UnityEngine.Monetization;

namespace DalraVo.TransportLayer.Production
{ 
  /// <summary>
  /// Manages Unity Monetization.
  /// </summary>
  public class UnityAdsManager : IUnityAdsManager
  {
    private string interstitialPlacement;
    private string rewardedPlacement;
    /// <summary>
    /// This defaults to false, so no ad is ready or shown until SetStatus(true) is called.
    /// </summary>
    private bool isEnabled;
    private string rewardedShowFrom;

    /// <summary>
    /// Initializes the manager with the Game ID of the Unity project and the type of ad to enable.
    /// </summary>
    /// <param name="gameId"> Project Game ID from Unity.</param>
    /// <param name="interstitialPlacement">Placement name for the interstitial ad.</param>
    /// <param name="rewardedPlacement">Placement name for the reward ad.</param>
    public void Initialize(string gameId, string interstitialPlacement, string rewardedPlacement)
    {
      // The guard uses the SDK's own flag. A second call made after the SDK reports initialized
      // only logs a warning.
      if (!IsInitialized())
      {
        // Placements are stored before the support check, so the readiness queries use these names
        // even where Monetization is unsupported.
        this.interstitialPlacement = interstitialPlacement;
        this.rewardedPlacement = rewardedPlacement;

        if (Monetization.isSupported)
        {
          Monetization.onPlacementContentStateChange += Monetization_OnPlacementContentStateChange;
          // Initialization failures are logged as warnings and not rethrown. IsInitialized keeps
          // reporting whatever the SDK says.
          try { Monetization.Initialize(gameId, false); }
          catch (Exception e) { Debug.LogWarning(e); }
        }
      }
      else Debug.LogWarning("UnityAdsManager is already initialized");
    }

    /// <summary>
    /// Returns the initialization status.
    /// </summary>
    /// <returns> True if it's initialized, otherwise False.</returns>
    public bool IsInitialized() => Monetization.isInitialized;

    /// <summary>
    /// Sets wether ads are eligible or not.
    /// </summary>
    /// <param name="enabled"> True if they are allowed, otherwise False.</param>
    public void SetStatus(bool enabled)
    {
      isEnabled = enabled;
    }

    #region BasicManager

    /// <summary>
    /// Callback on Interstitial status updates.
    /// </summary>
    public event Action<string, AdResult> OnInterstitialShowEvent;

    /// <summary>
    /// Returns if there is at least one Interstitial to present.
    /// </summary>
    /// <returns> True if there is at least one new advertisement to present, or False otherwise.</returns>
    public bool IsInterstitialReady() => isEnabled && IsInitialized() && Monetization.IsReady(interstitialPlacement);

    /// <summary>
    /// Instructs the manager to attempt to present an Interstitial advertisement
    /// based on the defined placement.
    /// </summary>
    public void ShowInterstitial()
    {
      // This returns silently without firing OnInterstitialShowEvent, so callers waiting on that
      // event get no reply.
      if (!isEnabled || !IsInterstitialReady()) return;
      Log("InterstitialStart");

      // If the content is not ShowAdPlacementContent, the cast gives null. In that case neither
      // the start event nor any result event is sent.
      var placement = Monetization.GetPlacementContent(interstitialPlacement) as ShowAdPlacementContent;
      if (placement != null)
      {
        SendAnalyticEvent(AdAnalyticEvents.AD_INT_START.ToString());
        placement.Show(HandleInterstitialShowResult);
      }
    }
    #endregion

    #region RewardedManager

    /// <summary>
    /// Notify Rewarded status updates.
    /// </summary>
    public event Action<string, string, AdResult> OnRewardedShowEvent;

    /// <summary>
    /// Returns if there is at least one Rewarded reward ad to present.
    /// </summary>
    /// <returns>True if there is at least one new advertisement to present, or False otherwise.</returns>
    public bool IsRewardedReady() => isEnabled && IsInitialized() && Monetization.IsReady(rewardedPlacement);

    /// <summary>
    /// Instructs the Ad service to attempt to present a rewarded advertisement.
    /// </summary>
    public void ShowRewarded(string from)
    {
      if (!isEnabled || !IsRewardedReady()) return;
      // This is stored before the content check and overwritten by each call. It is passed back
      // through OnRewardedShowEvent so the caller can tell where the ad was requested from.
      rewardedShowFrom = from;
      Log("RewardedStart");

      var placement = Monetization.GetPlacementContent(rewardedPlacement) as ShowAdPlacementContent;
      if (placement != null)
      {
        SendAnalyticEvent(AdAnalyticEvents.AD_REW_START.ToString());
        placement.Show(HandleRewardedShowResult);
      }
    }
    #endregion

    #region HandleResponses

    private void Monetization_OnPlacementContentStateChange(object sender, PlacementContentStateChangeEventArgs e)
    {
      // The interstitial name is checked first, so if both placements share a name, the rewarded
      // branch is never reached.
      if (e.placementId.Equals(interstitialPlacement))
      {
        if (e.placementContent.state == PlacementContentState.Ready) Log($"OnInterstitialLoadedEvent");
        else if (e.placementContent.state == PlacementContentState.NoFill) Log($"OnInterstitialLoadFailedEvent");
      }

      else if (e.placementId.Equals(rewardedPlacement))
      {
        if (e.placementContent.state == PlacementContentState.Ready) Log($"OnRewardedLoadedEvent");
        else if (e.placementContent.state == PlacementContentState.NoFill) Log($"OnRewardedLoadFailedEvent");
      }
    }

    void FireInterstitialRequestEvent(AdRequestStatus status)
    {
      SendAnalyticEvent($"{AdAnalyticEvents.AD_INT_REQ}_{status}");
    }

    void HandleInterstitialShowResult(ShowResult result)
    {
      Log($"HandleInterstitialShowResult: {result}");

      // Interstitial Ad show response
      if (result == ShowResult.Failed) FireInterstitialShowEvent(AdResult.ERROR);
      else FireInterstitialShowEvent(AdResult.CLOSE);
    }

    void FireInterstitialShowEvent(AdResult result)
    {
      // The enum name and result are joined, then SendAnalyticEvent appends the network, e.g.
      // "AD_INT_SHOW_CLOSE_UnityAds". Analytics are sent before subscribers run.
      SendAnalyticEvent($"{AdAnalyticEvents.AD_INT_SHOW}_{result}");
      OnInterstitialShowEvent?.Invoke(interstitialPlacement, result);
    }

    void FireRewardedRequestEvent(AdRequestStatus status)
    {
      SendAnalyticEvent($"{AdAnalyticEvents.AD_REW_REQ}_{status}");
    }

    void HandleRewardedShowResult(ShowResult result)
    {
      Log($"HandleRewardedShowResult: {result}");

      // Rewarded Ad show response
      if (result == ShowResult.Failed) FireRewardedShowEvent(AdResult.ERROR);
      else if (result == ShowResult.Finished) FireRewardedShowEvent(AdResult.REWARD);
      else FireRewardedShowEvent(AdResult.CLOSE);
    }

    void FireRewardedShowEvent(AdResult result)
    {
      SendAnalyticEvent($"{AdAnalyticEvents.AD_REW_SHOW}_{result}");
      OnRewardedShowEvent?.Invoke(rewardedPlacement, rewardedShowFrom, result);
    }
    #endregion

    public void SendAnalyticEvent(string eventName)
    {
      // Platforms are listed as GameAnalytics, Firebase, Facebook, which sets the dispatch order.
      // Exceptions are swallowed so the ad result still reaches subscribers.
      try { TransportLayer.AnalyticManager.SendEvent($"{eventName}_{"UnityAds"}", new[] { AnalyticPlatform.GameAnalytics, AnalyticPlatform.Firebase, AnalyticPlatform.Facebook }); }
      catch (Exception) { Debug.Log("Send Analytic exception - AdManager"); }
    }

    private void Log(string log)
    {
    }
  }
}
