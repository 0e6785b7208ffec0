/*
 * Wraps the MoPub Android plugin so the game can load and show banner, interstitial and rewarded
 * video ads by ad unit id, while tracking each unit's request state itself. Setup methods register
 * ad unit ids in per-format dictionaries. Request methods start retrying coroutines on the
 * MonoBehaviour given to Initialize. The SDK callbacks attached in SubscribeEvents then move each
 * unit's status to FILLED, NO_FILL, ERROR or NONE, and that status ends or continues those
 * coroutines. Show methods check readiness, call the plugin, reset the unit so a new request can
 * start, and report outcomes through OnInterstitialShowEvent, OnRewardedVideoShowEvent and
 * analytics events. Initialize must run first, and SetStatus(true) must be called before banner
 * creation, requests or shows have any effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer.Production
{
    /// <summary>
    /// Holds no SDK ad objects. All it knows about an ad unit is the AdRequestData entry (request
    /// status plus running coroutine handle) in the dictionary for its format. The plugin is always
    /// addressed by the ad unit id string alone.
    /// </summary>
    public class MoPubAdManager : IMoPubAdManager
    {
        /// <summary>
        /// Host for every request coroutine. Only a successful Initialize assigns it, so any method
        /// that starts or stops coroutines (requests, shows, restarts, disables) needs Initialize
        /// to have run first.
        /// </summary>
        private MonoBehaviour container;

        /// <summary>
        /// Master switch set by SetStatus. It starts false, and while false banner creation,
        /// interstitial and rewarded requests, readiness checks and shows return without acting.
        /// </summary>
        private bool isEnabled;
        /// <summary>
        /// Guards SubscribeEvents so each handler is attached to the static SDK events once, even
        /// if Initialize gets past its checks again.
        /// </summary>
        private bool eventsSubscribed;

        /// <summary>
        /// Banner status per unit. The shown-flag dictionary below gains and loses keys together
        /// with this one in SetupBanner, EnableBanner and DisableBanner, so indexing one after a
        /// key check on the other stays valid.
        /// </summary>
        private Dictionary<string, AdRequestData> bannerAdUnitRequestMapping = new Dictionary<string, AdRequestData>();
        /// <summary>
        /// Shown flag per banner unit. It starts true and is reset to true by DestroyBanner and by
        /// a banner load failure. It is only read through IsBannerShown, which requires the unit to
        /// be FILLED.
        /// </summary>
        private Dictionary<string, bool> bannerAdUnitShownMapping = new Dictionary<string, bool>();

        /// <summary>
        /// Interstitial status and running request coroutine per unit. Entries are the same objects
        /// the coroutines and callbacks modify, so a field change made anywhere is seen everywhere.
        /// </summary>
        private Dictionary<string, AdRequestData> interstitialAdUnitRequestMapping = new Dictionary<string, AdRequestData>();
        /// <summary>
        /// Wait in seconds before each request attempt, indexed by attempt number and clamped to
        /// the last entry. With the default single zero, each retry waits only for the previous
        /// attempt's callback.
        /// </summary>
        private int[] interstitialRequestIntervals = new int[] { 0 };

        /// <summary>
        /// One cached one-second wait, reused by both request routines while the device reports no
        /// network. This avoids allocating a new wait object on every poll.
        /// </summary>
        private WaitForSeconds wf1sec = new WaitForSeconds(1f);
        private Dictionary<string, AdRequestData> rewardedAdUnitRequestMapping = new Dictionary<string, AdRequestData>();
        /// <summary>
        /// Outcome of the rewarded video currently playing for each unit. The play-failure and
        /// reward callbacks write it, and the close callback reads and clears it.
        /// </summary>
        private Dictionary<string, AdResult> rewardedAdUnitResultMapping = new Dictionary<string, AdResult>();

        private Coroutine requestRewardedAdRoutine;
        private bool rewardedAdRequesting;
        /// <summary>
        /// Placement tag given to ShowRewardedVideo. One field is shared by all rewarded units, so
        /// the close callback reports whichever value the most recent show stored.
        /// </summary>
        private string rewardedShowFrom;
        /// <summary>
        /// Same schedule as the interstitial intervals, read by the rewarded request routine. A
        /// single zero means retries follow failure callbacks without extra delay.
        /// </summary>
        private int[] rewardedRequestIntervals = new int[] { 0 };

        /// <summary>
        /// Proceeds only when the SDK is not yet initialized and an ad unit id is given. In either
        /// refusal case it logs a warning and returns before the container is stored, so a second
        /// call keeps the container from the first.
        /// </summary>
        public void Initialize(MonoBehaviour container, string anyAdUnitId)
        {
            if (MoPubAndroid.IsSdkInitialized == false)
            {
                if (anyAdUnitId != null)
                {
                    MoPubAndroid.InitializeSdk(anyAdUnitId);
                }
                else
                {
                    Debug.LogWarning("AnyAdUnitId is null");
                    return;
                }
            }
            else
            {
                Debug.LogWarning("Mopub already initialized");
                return;
            }

            // Stored only after the SDK init call. Coroutines started later run on this
            // MonoBehaviour and stop if its GameObject is deactivated or destroyed.
            this.container = container;

            // The flag check keeps a repeated Initialize from attaching the handlers twice, which
            // would double every status change and analytics event.
            if (!eventsSubscribed)
            {
                SubscribeEvents();
            }

            Log("Initialize Mopub");
        }

        #region MoPubEventsMethods

        private void SubscribeEvents()
        {
            // Set before subscribing so the guard in Initialize is already in force once any
            // handler is attached.
            eventsSubscribed = true;

            MoPubManager.OnSdkInitializedEvent += OnSdkInitializedEvent;

            MoPubManager.OnAdLoadedEvent += OnAdLoadedEvent;
            MoPubManager.OnAdFailedEvent += OnAdFailedEvent;
            MoPubManager.OnAdClickedEvent += OnAdClickedEvent;
            MoPubManager.OnAdExpandedEvent += OnAdExpandedEvent;
            MoPubManager.OnAdCollapsedEvent += OnAdCollapsedEvent;

            MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoadedEvent;
            MoPubManager.OnInterstitialFailedEvent += OnInterstitialFailedEvent;
            MoPubManager.OnInterstitialShownEvent += OnInterstitialShownEvent;
            MoPubManager.OnInterstitialClickedEvent += OnInterstitialClickedEvent;
            MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissedEvent;
            MoPubManager.OnInterstitialExpiredEvent += OnInterstitialExpiredEvent;

            MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoadedEvent;
            MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailedEvent;
            MoPubManager.OnRewardedVideoExpiredEvent += OnRewardedVideoExpiredEvent;
            MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShownEvent;
            MoPubManager.OnRewardedVideoClickedEvent += OnRewardedVideoClickedEvent;
            MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
            MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
            MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
            MoPubManager.OnRewardedVideoLeavingApplicationEvent += OnRewardedVideoLeavingApplicationEvent;
        }

        #endregion MoPubEventsMethods

        #region SDK Methods

        public bool IsSdkInitialized()
        {
            return MoPubAndroid.IsSdkInitialized;
        }

        public void EnableLocationSupport(bool shouldUseLocation)
        {
            MoPubAndroid.EnableLocationSupport(shouldUseLocation);
        }

        public void ReportApplicationOpen(string iTunesAppId = null)
        {
            MoPubAndroid.ReportApplicationOpen(iTunesAppId);
        }

        public string GetSdkName()
        {
            return MoPub.SdkName;
        }

        /// <summary>
        /// Only flips the flag. It neither stops running request coroutines nor destroys loaded
        /// ads; Restart or the Disable methods do that.
        /// </summary>
        public void SetStatus(bool enabled)
        {
            isEnabled = enabled;
        }

        /// <summary>
        /// Resets all three formats without unregistering any ad unit id. Interstitial and rewarded
        /// units go back to NONE with their coroutines stopped, and banners are destroyed through
        /// the plugin.
        /// </summary>
        public void Restart()
        {
            RestartInterstitial();
            RestartRewardedVideo();
            RestartBanner();
        }

        public void RestartInterstitial()
        {
            // Only fields of each entry change, never the dictionary's keys. That is why calling
            // DestroyInterstitialAd inside this loop does not break the enumeration.
            foreach (var item in interstitialAdUnitRequestMapping)
            {
                // A unit with no running request has a null handle, and StopCoroutine is skipped
                // for it.
                if (item.Value.requestRoutine != null)
                {
                    container.StopCoroutine(item.Value.requestRoutine);
                }

                item.Value.requestRoutine = null;
                item.Value.requestStatus = AdRequestStatus.NONE;

                DestroyInterstitialAd(item.Key);
            }
        }

        /// <summary>
        /// Resets local state only and makes no plugin call, so whatever the SDK has already loaded
        /// is left in place.
        /// </summary>
        public void RestartRewardedVideo()
        {
            foreach (var item in rewardedAdUnitRequestMapping)
            {
                if (item.Value.requestRoutine != null)
                {
                    container.StopCoroutine(item.Value.requestRoutine);
                }

                item.Value.requestRoutine = null;
                item.Value.requestStatus = AdRequestStatus.NONE;
            }
        }

        /// <summary>
        /// Here the status and shown-flag reset happen inside DestroyBanner, which also asks the
        /// SDK to destroy the banner when one was created.
        /// </summary>
        public void RestartBanner()
        {
            foreach (var item in bannerAdUnitRequestMapping)
            {
                if (item.Value.requestRoutine != null)
                {
                    container.StopCoroutine(item.Value.requestRoutine);
                }

                DestroyBanner(item.Key);
            }
        }

        /// <summary>
        /// Appends the network name and sends the event to three analytics platforms. For example,
        /// AD_INT_START becomes AD_INT_START_Mopub. Exceptions are caught and logged, so analytics
        /// failures cannot break a show call or an SDK callback.
        /// </summary>
        public void SendAnalyticEvent(string eventName)
        {
            try
            {
                TransportLayer.AnalyticManager.SendEvent(string.Format("{0}_{1}", eventName, "Mopub"),
                    new[] { AnalyticPlatform.GameAnalytics, AnalyticPlatform.Firebase, AnalyticPlatform.Facebook });
            }
            catch (Exception)
            {
                Debug.Log("Send Analytic exception - AdManager");
            }
        }

        #endregion SDK Methods

        #region Banner Methods

        /// <summary>
        /// Loads the banner plugins for all given units, then registers each new id with status
        /// NONE and shown true. Ids already registered keep their state, and a null array does
        /// nothing.
        /// </summary>
        public void SetupBanner(string[] bannerAdUnits)
        {
            if (bannerAdUnits != null)
            {
                MoPubAndroid.LoadBannerPluginsForAdUnits(bannerAdUnits);

                foreach (var item in bannerAdUnits)
                {
                    if (!bannerAdUnitRequestMapping.ContainsKey(item))
                    {
                        bannerAdUnitRequestMapping.Add(item, new AdRequestData(AdRequestStatus.NONE, null));
                        bannerAdUnitShownMapping.Add(item, true);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the unit REQUESTING before the plugin call, and OnAdLoadedEvent or OnAdFailedEvent
        /// later moves it on. A disabled manager or an unregistered id is ignored without a
        /// message. The position is cast to the plugin's enum by numeric value, so both enums must
        /// keep matching values.
        /// </summary>
        public void CreateBanner(string adUnitId, AdPosition position, BannerType bannerType = BannerType.Size320x50)
        {
            if (isEnabled && bannerAdUnitRequestMapping.ContainsKey(adUnitId))
            {
                bannerAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.REQUESTING;
                MoPubAndroid.CreateBanner(adUnitId, (MoPubBase.AdPosition) position);
            }            
        }

        /// <summary>
        /// Ready means the SDK reported a load (FILLED). An unregistered id or any other status
        /// gives false.
        /// </summary>
        public bool IsBannerReady(string adUnitId)
        {
            AdRequestData adRequestData;
            if (bannerAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
            {
                return adRequestData.requestStatus == AdRequestStatus.FILLED;
            }
            return false;
        }

        public bool IsBannerShown(string adUnitId)
        {
            // The shown flag is only reported for a filled banner. A unit that is not filled reads
            // false even though its flag defaults to true.
            return IsBannerReady(adUnitId) ? bannerAdUnitShownMapping[adUnitId] : false;
        }

        /// <summary>
        /// The plugin show call goes out even when the banner is not filled. The shown flag is
        /// recorded only for a filled unit, and IsBannerReady also keeps the indexer away from
        /// unknown ids.
        /// </summary>
        public void ShowBanner(string adUnitId)
        {
            if (isEnabled)
            {
                MoPubAndroid.ShowBanner(adUnitId, true);

                if (IsBannerReady(adUnitId))
                {
                    bannerAdUnitShownMapping[adUnitId] = true;
                }
            }
        }

        /// <summary>
        /// Unlike ShowBanner this ignores isEnabled, so banners can still be hidden after
        /// SetStatus(false).
        /// </summary>
        public void HideBanner(string adUnitId)
        {
            MoPubAndroid.ShowBanner(adUnitId, false);

            if (IsBannerReady(adUnitId))
            {
                bannerAdUnitShownMapping[adUnitId] = false;
            }
        }

        public void RefreshBanner(string adUnitId, string keywords)
        {
            MoPubAndroid.RefreshBanner(adUnitId, keywords, string.Empty);
        }

        /// <summary>
        /// The plugin destroy call is made only when the status shows a banner was created (not
        /// NONE). The status and shown flag are reset either way, and ids without an entry are
        /// skipped.
        /// </summary>
        public void DestroyBanner(string adUnitId)
        {
            AdRequestData adRequestData;
            if (bannerAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
            {
                if (adRequestData.requestStatus != AdRequestStatus.NONE)
                {
                    MoPubAndroid.DestroyBanner(adUnitId);
                }

                adRequestData.requestStatus = AdRequestStatus.NONE;
            }
            if (bannerAdUnitShownMapping.ContainsKey(adUnitId))
            {
                // The flag returns to its default of true, so a re-created banner counts as shown
                // as soon as it fills.
                bannerAdUnitShownMapping[adUnitId] = true;
            }
        }

        /// <summary>
        /// Banners are destroyed before the dictionaries are cleared, because after clearing
        /// DestroyBanner could no longer find the units. IsBannerEnabled then returns false.
        /// </summary>
        public void DisableBanner()
        {
            RestartBanner();
            bannerAdUnitRequestMapping.Clear();
            bannerAdUnitShownMapping.Clear();
        }

        /// <summary>
        /// Registers units again after DisableBanner. It does not reload the banner plugins, which
        /// only SetupBanner does.
        /// </summary>
        public void EnableBanner(string[] bannerAdUnits)
        {
            if (bannerAdUnits != null)
            {
                foreach (var item in bannerAdUnits)
                {
                    if (!bannerAdUnitRequestMapping.ContainsKey(item))
                    {
                        bannerAdUnitRequestMapping.Add(item, new AdRequestData(AdRequestStatus.NONE, null));
                        bannerAdUnitShownMapping.Add(item, true);
                    }
                }
            }
        }

        public bool IsBannerEnabled()
        {
            // Enabled means at least one banner unit is registered.
            return bannerAdUnitRequestMapping.Count > 0;
        }

        #endregion Banner Methods

        #region Interstital Methods

        /// <summary>
        /// Raised with ERROR when the plugin show call throws and with CLOSE when the SDK reports
        /// dismissal.
        /// </summary>
        public event Action<string, AdResult> OnInterstitialShowEvent;

        /// <summary>
        /// Loads the interstitial plugins, then registers each new id with status NONE and no
        /// routine. Duplicates and a null array leave existing entries unchanged.
        /// </summary>
        public void SetupInterstitial(string[] interstitialAdUnits)
        {
            if (interstitialAdUnits != null)
            {
                MoPubAndroid.LoadInterstitialPluginsForAdUnits(interstitialAdUnits);

                foreach (var item in interstitialAdUnits)
                {
                    if (!interstitialAdUnitRequestMapping.ContainsKey(item))
                    {
                        interstitialAdUnitRequestMapping.Add(item, new AdRequestData(AdRequestStatus.NONE, null));
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the retry schedule. Running routines index this field on every attempt, so a
        /// new array takes effect at their next wait. The array needs at least one entry, since the
        /// index is clamped to Length - 1.
        /// </summary>
        public void SetInterstitialParameters(int[] requestWaitIntervals)
        {
            interstitialRequestIntervals = requestWaitIntervals;
        }

        /// <summary>
        /// Starts at most one routine per unit, because a non-null handle counts as a routine in
        /// progress. Disabled managers and unregistered ids are ignored.
        /// </summary>
        public void RequestInterstitialAd(string adUnitId)
        {
            if (isEnabled)
            {
                if (interstitialAdUnitRequestMapping.ContainsKey(adUnitId))
                {
                    if (interstitialAdUnitRequestMapping[adUnitId].requestRoutine == null)
                    {
                        interstitialAdUnitRequestMapping[adUnitId].requestRoutine = container.StartCoroutine(RequestInterstitialRoutine(adUnitId));
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on an enabled, filled unit. Whether the show call succeeds or throws, the unit
        /// is reset to NONE with its routine stopped, so RequestInterstitialAd must be called again
        /// for the next ad. A successful show's close result arrives later through
        /// OnInterstitialDismissedEvent.
        /// </summary>
        public void ShowInterstitialAd(string adUnitId)
        {
            if (IsInterstitialReady(adUnitId))
            {
                AdAnalyticEvents adAnalyticEvent;

                try
                {
                    MoPubAndroid.ShowInterstitialAd(adUnitId);
                    // The start analytics event is sent only when the show call did not throw; the
                    // catch path raises ERROR instead.
                    adAnalyticEvent = AdAnalyticEvents.AD_INT_START;
                    SendAnalyticEvent(adAnalyticEvent.ToString());
                }
                catch (Exception e)
                {
                    Debug.LogWarningFormat("MopubAdManager - {0}", e.Message);

                    if (OnInterstitialShowEvent != null)
                    {
                        OnInterstitialShowEvent(adUnitId, AdResult.ERROR);
                    }
                }

                AdRequestData adRequestData;

                if (interstitialAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
                {
                    // A filled unit's routine has normally ended already. The stop is for a
                    // routine that was still waiting when the show happened.
                    if (adRequestData.requestRoutine != null)
                    {
                        container.StopCoroutine(adRequestData.requestRoutine);
                    }

                    adRequestData.requestRoutine = null;
                    adRequestData.requestStatus = AdRequestStatus.NONE;
                }

                Log("InterstitialStart");
            }
        }

        public bool IsInterstitialReady(string adUnitId)
        {
            // Checked first so a disabled manager reports no interstitial as ready even when one
            // is filled.
            if (!isEnabled)
            {
                return false;
            }

            AdRequestData adRequestData;
            if (interstitialAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
            {
                return adRequestData.requestStatus == AdRequestStatus.FILLED;
            }
            return false;
        }

        /// <summary>
        /// Local reset only: the request coroutine is stopped and the status returns to NONE, with
        /// no plugin call.
        /// </summary>
        public void DestroyInterstitialAd(string adUnitId)
        {
            AdRequestData adRequestData;
            if (interstitialAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
            {
                if (adRequestData.requestRoutine != null)
                {
                    container.StopCoroutine(adRequestData.requestRoutine);
                }

                adRequestData.requestRoutine = null;
                adRequestData.requestStatus = AdRequestStatus.NONE;
            }
        }

        /// <summary>
        /// Coroutines are stopped before clearing, because clearing would drop the handles needed
        /// to stop them.
        /// </summary>
        public void DisableInterstitialAd()
        {
            RestartInterstitial();
            interstitialAdUnitRequestMapping.Clear();
        }

        /// <summary>
        /// Registers units again after DisableInterstitialAd without reloading the interstitial
        /// plugins.
        /// </summary>
        public void EnableInterstitialAd(string[] interstitialAdUnits)
        {
            if (interstitialAdUnits != null)
            {
                foreach (var item in interstitialAdUnits)
                {
                    if (!interstitialAdUnitRequestMapping.ContainsKey(item))
                    {
                        interstitialAdUnitRequestMapping.Add(item, new AdRequestData(AdRequestStatus.NONE, null));
                    }
                }
            }
        }

        public bool IsInterstitialEnabled()
        {
            return interstitialAdUnitRequestMapping.Count > 0;
        }

        /// <summary>
        /// Runs one load cycle for a unit. It starts only from NONE, or from FILLED while
        /// IsInterstitialReady says no, which that method's tests allow only while disabled. It
        /// then repeats: wait for network, wait the current interval, ask the SDK, wait for a
        /// callback to move the status off REQUESTING. Any outcome but FILLED (NO_FILL, ERROR, or
        /// an expiry back to NONE) triggers another attempt.
        /// </summary>
        private IEnumerator RequestInterstitialRoutine(string adUnitId, int intervalIndex = 0)
        {
            Log("Interstitial request routine enter");
            AdRequestData adRequestData;
            if (interstitialAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
            {
                if (adRequestData.requestStatus == AdRequestStatus.NONE || (adRequestData.requestStatus == AdRequestStatus.FILLED && !IsInterstitialReady(adUnitId)))
                {
                    Log("Interstitial request start");
                    // Set before the first wait so a second routine for the same unit would land
                    // in the already-requesting branch.
                    interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.REQUESTING;

                    // Clamps a starting index that lies beyond the schedule to its last entry.
                    if (intervalIndex >= interstitialRequestIntervals.Length)
                    {
                        intervalIndex = interstitialRequestIntervals.Length - 1;
                    }

                    do
                    {
                        // Polls once per second while the device is offline, without advancing the
                        // interval index.
                        while (Application.internetReachability == NetworkReachability.NotReachable)
                        {
                            yield return wf1sec; // no continue until
                        }

                        // The int interval converts to the float seconds WaitForSeconds takes.
                        // Zero still yields for one frame.
                        yield return new WaitForSeconds(interstitialRequestIntervals[intervalIndex]);

                        try
                        {
                            // Set again on every pass because a failure callback left NO_FILL or
                            // ERROR, and the WaitUntil below blocks only while the status is
                            // REQUESTING.
                            interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.REQUESTING;
                            MoPubAndroid.RequestInterstitialAd(adUnitId);
                            Log("Interstitial ad requested");
                        }
                        catch (Exception e)
                        {
                            Debug.LogWarningFormat("MopubAdManager - {0}", e.Message);
                            // ERROR lets the WaitUntil below pass at once, so the next attempt
                            // follows after the next interval.
                            interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.ERROR;
                        }

                        // With intervals {0, 5, 30}: the first attempt waits 0 s, the second 5 s,
                        // and the third and every later one 30 s, because the index stops at the
                        // last entry.
                        intervalIndex++;

                        if (intervalIndex >= interstitialRequestIntervals.Length)
                        {
                            intervalIndex = interstitialRequestIntervals.Length - 1;
                        }

                        // Resumes when a load, failure or expiry callback changes the status. If
                        // no callback arrives, the routine waits here until it is stopped.
                        yield return new WaitUntil(() => interstitialAdUnitRequestMapping[adUnitId].requestStatus != AdRequestStatus.REQUESTING);
                    }
                    while (interstitialAdUnitRequestMapping[adUnitId].requestStatus != AdRequestStatus.FILLED);
                }
                else
                {
                    // Any status that did not allow a start ends the routine after a log line.
                    if (adRequestData.requestStatus == AdRequestStatus.REQUESTING)
                    {
                        Log("Interstitial already requesting");
                    }
                    else if (adRequestData.requestStatus == AdRequestStatus.FILLED)
                    {
                        Log("Interstitial already loaded");
                    }
                    else
                    {
                        Log("Interstitial request couldn't start because requestStatus : " + adRequestData.requestStatus);
                    }
                }

                // Reached from both branches. Clearing the handle lets RequestInterstitialAd start
                // a fresh routine later.
                interstitialAdUnitRequestMapping[adUnitId].requestRoutine = null;
            }
            else
            {
                Log(string.Format("AdUnitId not found : {0}", adUnitId));
            }
            Log("Interstitial request routine exit");
        }

        #endregion Interstital Methods

        #region Rewarded Methods

        /// <summary>
        /// Arguments are the ad unit id, the placement tag given to ShowRewardedVideo, and the
        /// result.
        /// </summary>
        public event Action<string, string, AdResult> OnRewardedVideoShowEvent;

        /// <summary>
        /// Loads the rewarded video plugins, then registers each new id with status NONE and result
        /// NONE. Existing ids and a null array are skipped.
        /// </summary>
        public void SetupRewardedVideo(string[] rewardedAdUnits)
        {
            if (rewardedAdUnits != null)
            {
                MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(rewardedAdUnits);

                foreach (var item in rewardedAdUnits)
                {
                    if (!rewardedAdUnitRequestMapping.ContainsKey(item))
                    {
                        rewardedAdUnitRequestMapping.Add(item, new AdRequestData(AdRequestStatus.NONE, null));
                        rewardedAdUnitResultMapping.Add(item, AdResult.NONE);
                    }
                }
            }
        }

        /// <summary>
        /// Rich media units share the rewarded dictionaries, request routine and callbacks.
        /// </summary>
        public void SetupRichMedia(string[] richMediaAdUnits)
        {
            SetupRewardedVideo(richMediaAdUnits);
        }

        public void SetRewardedVideoParameters(int[] requestWaitIntervals)
        {
            rewardedRequestIntervals = requestWaitIntervals;
        }
        /// <summary>
        /// Same single-routine guard as RequestInterstitialAd. Disabled managers and unregistered
        /// ids do nothing.
        /// </summary>
        public void RequestRewardedVideo(string adUnitId)
        {
            if (!isEnabled) return;
            if (rewardedAdUnitRequestMapping.ContainsKey(adUnitId))
            {
                if(rewardedAdUnitRequestMapping[adUnitId].requestRoutine == null)
                {
                    rewardedAdUnitRequestMapping[adUnitId].requestRoutine = container.StartCoroutine(RequestRewardedAdRoutine(adUnitId));
                }
            }
        }
        /// <summary>
        /// Asks the SDK directly instead of the local status, so a FILLED entry alone does not make
        /// a video showable. A disabled manager and any plugin exception both give false.
        /// </summary>
        public bool HasRewardedVideo(string adUnitId)
        {
            if (!isEnabled) return false;

            try
            {
                return MoPubAndroid.HasRewardedVideo(adUnitId);
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("MopubAdManager - {0}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies each SDK reward's amount and label into the game's Reward type and returns a new
        /// list.
        /// </summary>
        public List<Reward> GetAvailableRewards(string adUnitId)
        {
            List<Reward> rewards = new List<Reward>();
            List<MoPubBase.Reward> tempMoPubRewards = MoPubAndroid.GetAvailableRewards(adUnitId);
            foreach (var item in tempMoPubRewards)
            {
                rewards.Add(new Reward()
                {
                    Amount = item.Amount,
                    Label = item.Label
                });
            }
            return rewards;
        }

        /// <summary>
        /// Converts the game's Reward back to the plugin's type, copying only amount and label.
        /// </summary>
        public void SelectReward(string adUnitId, Reward selectedReward)
        {
            MoPubAndroid.SelectReward(adUnitId, new MoPubBase.Reward()
            {
                Amount = selectedReward.Amount,
                Label = selectedReward.Label
            });
        }

        /// <summary>
        /// The SDK must report a loaded video, which also requires isEnabled. As with
        /// interstitials, the unit is reset to NONE with its routine stopped whether the show
        /// succeeds or throws. The final result arrives through OnRewardedVideoClosedEvent.
        /// </summary>
        public void ShowRewardedVideo(string adUnitId, string from)
        {
            if (HasRewardedVideo(adUnitId))
            {
                // Stored before the show call so both the catch path below and the later close
                // callback report this tag.
                rewardedShowFrom = from;
                AdAnalyticEvents adAnalyticEvent;

                try
                {
                    MoPubAndroid.ShowRewardedVideo(adUnitId);
                    adAnalyticEvent = AdAnalyticEvents.AD_REW_START;
                    SendAnalyticEvent(adAnalyticEvent.ToString());
                }
                catch (Exception e)
                {
                    Debug.LogWarningFormat("MopubAdManager - {0}", e.Message);

                    if (OnRewardedVideoShowEvent != null)
                    {
                        OnRewardedVideoShowEvent(adUnitId, rewardedShowFrom, AdResult.ERROR);
                    }
                }

                AdRequestData adRequestData;

                if (rewardedAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
                {
                    if (adRequestData.requestRoutine != null)
                    {
                        container.StopCoroutine(adRequestData.requestRoutine);
                    }

                    adRequestData.requestRoutine = null;
                    adRequestData.requestStatus = AdRequestStatus.NONE;
                }
                Log("RewardedStart");
            }
        }

        /// <summary>
        /// Mirrors the interstitial routine with the rewarded schedule and dictionary. Its FILLED
        /// start case asks the SDK through HasRewardedVideo, so a filled entry is requested again
        /// when the SDK has no video for it or when the manager is disabled.
        /// </summary>
        private IEnumerator RequestRewardedAdRoutine(string adUnitId, int intervalIndex = 0)
        {
            Log("Rewarded request routine enter");
            AdRequestData adRequestData;
            if (rewardedAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
            {
                if (adRequestData.requestStatus == AdRequestStatus.NONE || (adRequestData.requestStatus == AdRequestStatus.FILLED && !HasRewardedVideo(adUnitId)))
                {
                    Log("Rewarded request start");
                    rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.REQUESTING;

                    if (intervalIndex >= rewardedRequestIntervals.Length)
                    {
                        intervalIndex = rewardedRequestIntervals.Length - 1;
                    }

                    do
                    {
                        // Offline time is spent here and does not use up any entry of the
                        // schedule.
                        while (Application.internetReachability == NetworkReachability.NotReachable)
                        {
                            yield return wf1sec; // no continue until
                        }

                        yield return new WaitForSeconds(rewardedRequestIntervals[intervalIndex]);

                        try
                        {
                            // Reset to REQUESTING so the WaitUntil below blocks until the SDK's
                            // load or failure callback for this attempt.
                            rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.REQUESTING;
                            MoPubAndroid.RequestRewardedVideo(adUnitId);
                            Log("Rewarded ad requested");
                        }
                        catch (Exception e)
                        {
                            Debug.LogWarningFormat("MopubAdManager - {0}", e.Message);
                            rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.ERROR;
                        }

                        // The index stays on the last entry once reached; with {0, 10} every
                        // attempt after the first waits 10 s.
                        intervalIndex++;

                        if (intervalIndex >= rewardedRequestIntervals.Length)
                        {
                            intervalIndex = rewardedRequestIntervals.Length - 1;
                        }

                        // A fill ends the loop. NO_FILL, ERROR or an expiry to NONE sends the
                        // routine round again.
                        yield return new WaitUntil(() => rewardedAdUnitRequestMapping[adUnitId].requestStatus != AdRequestStatus.REQUESTING);
                    }
                    while (rewardedAdUnitRequestMapping[adUnitId].requestStatus != AdRequestStatus.FILLED);
                }
                else
                {
                    if (adRequestData.requestStatus == AdRequestStatus.REQUESTING)
                    {
                        Log("Rewarded already requesting");
                    }
                    else if (adRequestData.requestStatus == AdRequestStatus.FILLED)
                    {
                        Log("Rewarded already loaded");
                    }
                    else
                    {
                        Log("Rewarded request couldn't start because requestStatus : " + adRequestData.requestStatus);
                    }
                }

                // Clearing the handle is what lets RequestRewardedVideo start another routine for
                // this unit.
                rewardedAdUnitRequestMapping[adUnitId].requestRoutine = null;
            }
            else
            {
                Log(string.Format("AdUnitId not found : {0}", adUnitId));
            }
            Log("Rewarded request routine exit");
        }

        #endregion Rewarded Methods

        #region MoPub Events

        private void OnSdkInitializedEvent(string adUnitId)
        {
            Log(string.Format("OnSdkInitializedEvent: {0}", adUnitId));
        }

        /// <summary>
        /// The height appears only in the log. A registered unit becomes FILLED, which is what
        /// IsBannerReady checks, and the analytics event reads AD_BANNER_REQ_FILLED_Mopub.
        /// </summary>
        private void OnAdLoadedEvent(string adUnitId, float height)
        {
            Log(string.Format("OnAdLoadedEvent: {0} height: {1}", adUnitId, height));

            if (bannerAdUnitRequestMapping.ContainsKey(adUnitId))
            {
                bannerAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.FILLED;
                SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_BANNER_REQ.ToString(), AdRequestStatus.FILLED));
            }
        }

        /// <summary>
        /// The message is lower-cased before matching, so "No ads found" counts as NO_FILL and any
        /// other text as ERROR. The unit's shown flag returns to its default of true, as in
        /// DestroyBanner.
        /// </summary>
        private void OnAdFailedEvent(string adUnitId, string error)
        {
            Log(string.Format("OnAdFailedEvent {0} load banner {1}", adUnitId, error));

            if (bannerAdUnitRequestMapping.ContainsKey(adUnitId))
            {
                error = error.ToLower();
                if (error.Contains("no ads for ad unit") || error.Contains("no ads found"))
                {
                    bannerAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NO_FILL;
                    SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_BANNER_REQ.ToString(), AdRequestStatus.NO_FILL));
                }
                else
                {
                    bannerAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.ERROR;
                    SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_BANNER_REQ.ToString(), AdRequestStatus.ERROR));
                }
            }

            if (bannerAdUnitShownMapping.ContainsKey(adUnitId))
            {
                bannerAdUnitShownMapping[adUnitId] = true;
            }
        }

        private void OnAdClickedEvent(string adUnitId)
        {
            Log(string.Format("OnAdClickedEvent: {0}", adUnitId));
        }

        private void OnAdExpandedEvent(string adUnitId)
        {
            Log(string.Format("OnAdExpandedEvent: {0}", adUnitId));
        }

        private void OnAdCollapsedEvent(string adUnitId)
        {
            Log(string.Format("OnAdCollapsedEvent: {0}", adUnitId));
        }

        #region Interstital Mopub Events

        /// <summary>
        /// FILLED ends the request routine's loop once its WaitUntil sees the change, and makes
        /// IsInterstitialReady return true while enabled.
        /// </summary>
        private void OnInterstitialLoadedEvent(string adUnitId)
        {
            Log(string.Format("OnInterstitialLoadedEvent {0}", adUnitId));

            if (interstitialAdUnitRequestMapping.ContainsKey(adUnitId))
            {
                interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.FILLED;
                SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_REQ.ToString(), AdRequestStatus.FILLED));
            }
        }

        /// <summary>
        /// Same case-insensitive no-fill test as the banner handler. Either NO_FILL or ERROR
        /// releases the waiting routine, which then retries after the next interval.
        /// </summary>
        private void OnInterstitialFailedEvent(string adUnitId, string error)
        {
            Log(string.Format("OnInterstitialFailedEvent {0} load interstitial {1}", adUnitId, error));

            if (interstitialAdUnitRequestMapping.ContainsKey(adUnitId))
            {
                error = error.ToLower();
                if (error.Contains("no ads for ad unit") || error.Contains("no ads found"))
                {
                    interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NO_FILL;
                    SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_REQ.ToString(), AdRequestStatus.NO_FILL));
                }
                else
                {
                    interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.ERROR;
                    SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_REQ.ToString(), AdRequestStatus.ERROR));
                }
            }
        }

        private void OnInterstitialShownEvent(string adUnitId)
        {
            Log(string.Format("OnInterstitialShownEvent: {0}", adUnitId));
        }

        private void OnInterstitialClickedEvent(string adUnitId)
        {
            Log(string.Format("OnInterstitialClickedEvent: {0}", adUnitId));
        }

        /// <summary>
        /// Sends AD_INT_SHOW_CLOSE_Mopub and raises CLOSE. The status is not touched here, since
        /// ShowInterstitialAd already reset it to NONE.
        /// </summary>
        private void OnInterstitialDismissedEvent(string adUnitId)
        {
            Log(string.Format("OnInterstitialDismissedEvent: {0}", adUnitId));
            SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_SHOW.ToString(), AdResult.CLOSE));

            if (OnInterstitialShowEvent != null)
            {
                OnInterstitialShowEvent(adUnitId, AdResult.CLOSE);
            }
        }

        /// <summary>
        /// NONE lets the next RequestInterstitialAd pass the routine's start check. If a routine is
        /// waiting, its WaitUntil passes and it requests again.
        /// </summary>
        private void OnInterstitialExpiredEvent(string adUnitId)
        {
            Log(string.Format("OnInterstitialExpiredEvent: {0}", adUnitId));

            if (interstitialAdUnitRequestMapping.ContainsKey(adUnitId))
            {
                interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NONE;
            }
        }
        #endregion Interstital Mopub Events

        #region Rewarded Mopub Events

        /// <summary>
        /// Marks the unit FILLED, which ends a running rewarded request loop, and sends
        /// AD_REW_REQ_FILLED_Mopub.
        /// </summary>
        private void OnRewardedVideoLoadedEvent(string adUnitId)
        {
            Log(string.Format("OnRewardedVideoLoadedEvent: {0}", adUnitId));

            if (rewardedAdUnitRequestMapping.ContainsKey(adUnitId))
            {
                rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.FILLED;
                SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_REQ.ToString(), AdRequestStatus.FILLED));
            }
        }

        /// <summary>
        /// Classifies the failure as NO_FILL or ERROR by the lower-cased message. Either one makes
        /// the waiting routine try again.
        /// </summary>
        private void OnRewardedVideoFailedEvent(string adUnitId, string error)
        {
            Log(string.Format("OnRewardedVideoFailedEvent {0} load rewarded video {1}", adUnitId, error));

            if (rewardedAdUnitRequestMapping.ContainsKey(adUnitId))
            {
                error = error.ToLower();
                if (error.Contains("no ads for ad unit") || error.Contains("no ads found"))
                {
                    rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NO_FILL;
                    SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_REQ.ToString(), AdRequestStatus.NO_FILL));
                }
                else
                {
                    rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.ERROR;
                    SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_REQ.ToString(), AdRequestStatus.ERROR));
                }
            }
        }

        /// <summary>
        /// Returns the unit to NONE so a later request can start. A waiting routine treats it like
        /// a failure and requests again.
        /// </summary>
        private void OnRewardedVideoExpiredEvent(string adUnitId)
        {
            Log(string.Format("OnRewardedVideoExpiredEvent: {0}", adUnitId));

            if (rewardedAdUnitRequestMapping.ContainsKey(adUnitId))
            {
                rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NONE;
            }
        }

        private void OnRewardedVideoShownEvent(string adUnitId)
        {
            Log(string.Format("OnRewardedVideoShownEvent: {0}", adUnitId));
        }

        private void OnRewardedVideoClickedEvent(string adUnitId)
        {
            Log(string.Format("OnRewardedVideoClickedEvent: {0}", adUnitId));
        }

        /// <summary>
        /// Only records ERROR for the unit. The show event itself is raised when the close callback
        /// arrives.
        /// </summary>
        private void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
        {
            Log(string.Format("OnRewardedVideoFailedToPlayEvent {0} play rewarded video {1}", adUnitId, error));

            if (rewardedAdUnitResultMapping.ContainsKey(adUnitId))
            {
                rewardedAdUnitResultMapping[adUnitId] = AdResult.ERROR;
            }
        }

        /// <summary>
        /// Label and amount appear only in the log. The result mapping keeps just REWARD for the
        /// close callback.
        /// </summary>
        private void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
        {
            Log(string.Format("OnRewardedVideoReceivedRewardEvent for ad unit id {0} - currency: {1} - amount: {2}", adUnitId, label, amount));
            if (rewardedAdUnitResultMapping.ContainsKey(adUnitId))
            {
                rewardedAdUnitResultMapping[adUnitId] = AdResult.REWARD;
            }
        }

        /// <summary>
        /// Reports the stored result once: ERROR, REWARD, or CLOSE when neither was recorded. A
        /// reward callback then a close reports REWARD, and a close alone reports CLOSE. The
        /// mapping keeps only the last value, so a play failure after a reward reports ERROR.
        /// </summary>
        private void OnRewardedVideoClosedEvent(string adUnitId)
        {
            Log(string.Format("OnRewardedVideoClosedEvent: {0}", adUnitId));

            if (rewardedAdUnitResultMapping.ContainsKey(adUnitId))
            {
                AdResult adResult = rewardedAdUnitResultMapping[adUnitId];

                // With no listener attached, neither the show event nor the analytics event is
                // sent, but the result is still cleared below.
                if (OnRewardedVideoShowEvent != null)
                {
                    if (adResult == AdResult.ERROR)
                    {
                        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_SHOW.ToString(), AdResult.ERROR));
                        OnRewardedVideoShowEvent(adUnitId, rewardedShowFrom, AdResult.ERROR);
                    }
                    else if (adResult == AdResult.REWARD)
                    {
                        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_SHOW.ToString(), AdResult.REWARD));
                        OnRewardedVideoShowEvent(adUnitId, rewardedShowFrom, AdResult.REWARD);
                    }
                    else
                    {
                        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_SHOW.ToString(), AdResult.CLOSE));
                        OnRewardedVideoShowEvent(adUnitId, rewardedShowFrom, AdResult.CLOSE);
                    }
                }

                // Cleared so the next video on this unit starts from NONE and cannot inherit this
                // video's reward or error.
                rewardedAdUnitResultMapping[adUnitId] = AdResult.NONE;
            }
        }

        private void OnRewardedVideoLeavingApplicationEvent(string adUnitId)
        {
            Log(string.Format("OnRewardedVideoLeavingApplicationEvent: {0}", adUnitId));
        }
        #endregion Rewarded Mopub Events

        /// <summary>
        /// Has an empty body, so every Log call here produces no output. Warnings that must appear
        /// go through Debug directly.
        /// </summary>
        private void Log(string log)
        {
        }

        #endregion MoPub Events
    }
}
