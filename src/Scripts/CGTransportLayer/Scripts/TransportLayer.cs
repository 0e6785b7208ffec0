/*
 * A persistent singleton that connects the static managers to their editor-assigned configs and
 * passes platform, remote settings, GDPR and session events between them. Awake keeps only the
 * first instance, picks the iOS or Android ad configs, creates four coroutine runners, applies
 * remote settings and subscribes to events. Start then initializes the ad, cross promotion,
 * social, IAP and GDPR services, because those calls read values that Awake prepared. Remote
 * settings go through RemoteSettingsManager into AdManagerParametersConfig and are sent to
 * AdManager again on every update. Consent events turn analytics, tracking and notification
 * consent on or off.
 */
using DalraVo.GDPRService;
using DalraVo.TransportLayer.Production;
using System;
using UnityEngine;
using AdManager = DalraVo.TransportLayer.Development.AdManager;
using NativeStore = DalraVo.TransportLayer.Development.NativeStore;

namespace DalraVo.TransportLayer
{
    [ScriptOrder(-1000)]
    public class TransportLayer : MonoBehaviour
    {
        public static readonly string version = "1.0.3";

        /// <summary>
        /// Set by the first Awake; any later copy destroys itself.
        /// </summary>
        static TransportLayer instance;

        //Managers
        public static AdManager AdManager = new AdManager();
        /// <summary>
        /// These managers are static fields created when the class is first used, so they outlive
        /// any scene and are shared by every caller.
        /// </summary>
        public static AnalyticManager AnalyticManager = new AnalyticManager();
        public static CrossPromotionManager CrossPromotionManager = new CrossPromotionManager();
        public static NotificationManager NotificationManager = new NotificationManager();
        public static AppTrackingManager AppTrackingManager = new AppTrackingManager();
        public static SocialPlatformManager SocialPlatformManager = new SocialPlatformManager();
        public static ShareMediaManager ShareMediaManager = new ShareMediaManager();
        public static NativeStore NativeStore = new NativeStore();
        public static RemoteSettingsManager RemoteSettingsManager = new RemoteSettingsManager();
        public static IAPStoreManager IAPStoreManager = new IAPStoreManager();

        /// <summary>
        /// Stays null until Awake builds it from RatingSystemConfig.
        /// </summary>
        public static RatingSystem RatingSystem;

        //Trigger appStore closed
        public static event Action AppStoreClosedEvent;
        
       
        /// <summary>
        /// Null before the first Awake; RemoteSettingsManager.LoadVariables reaches the ad config
        /// through this property.
        /// </summary>
        public static TransportLayer Instance
        {
            get
            {
                return instance;
            }
        }

        //Configs
        public IAPServerValidatorSettings IAPServerValidatorSettings;
        /// <summary>
        /// Passed together with the validator settings to IAPStoreManager in Start.
        /// </summary>
        public IAPStoreCatalog IAPStoreCatalog;
        /// <summary>
        /// Per-platform configs: Awake copies the iOS one into the static field on iPhone and the
        /// Android one on every other platform.
        /// </summary>
        public MoPubAdManagerConfig AndroidMoPubAdManagerConfig;
        public MoPubAdManagerConfig IOSMoPubAdManagerConfig;
        public static MoPubAdManagerConfig MoPubAdManagerConfig;

        public UnityAdsManagerConfig AndroidUnityAdsManagerConfig;
        public UnityAdsManagerConfig IOSUnityAdsManagerConfig;
        public static UnityAdsManagerConfig UnityAdsManagerConfig;
        /// <summary>
        /// The shared target of remote settings: LoadVariables writes into it, and Start and
        /// RemoteSettings_Updated read from it.
        /// </summary>
        public AdManagerParametersConfig AdManagerParametersConfig;

        public CrossPromotionConfig CrossPromotionConfig;

        public NotificationManagerConfig NotificationManagerConfig;

        public AppTrackingManagerConfig AppTrackingManagerConfig;

        public RemoteSettingsConfig RemoteSettingsConfig;

        public RatingSystemConfig RatingSystemConfig;


        // Coroutine Runners
        public GameObject coroutineRunnerPrefab;
        /// <summary>
        /// Each field is a CoroutineRunner instantiated under this object, so each subsystem runs
        /// its coroutines on its own component.
        /// </summary>
        MonoBehaviour _crosspromoRoutineRunner;
        MonoBehaviour _iapStoreRoutineRunner;
        MonoBehaviour _mopubRoutineRunner;
        MonoBehaviour _unityAdsRoutineRunner;


        // GDPR
        public GameObject GDPRObject;
        

        #region Events

        void Awake()
        {
            // A second copy, such as one from reloading the scene that holds this object, removes
            // itself before touching any static state.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
            }

            gameObject.name = "TransportLayer";

            /* Configs Start*/
            MoPubAdManagerConfig = Application.platform == RuntimePlatform.IPhonePlayer ? IOSMoPubAdManagerConfig : AndroidMoPubAdManagerConfig;
            UnityAdsManagerConfig = Application.platform == RuntimePlatform.IPhonePlayer ? IOSUnityAdsManagerConfig : AndroidUnityAdsManagerConfig;

            /* Configs End*/

            // Create CoRoutine Runners
            _crosspromoRoutineRunner = Instantiate(coroutineRunnerPrefab, transform).GetComponent<CoroutineRunner>();
            _iapStoreRoutineRunner = Instantiate(coroutineRunnerPrefab, transform).GetComponent<CoroutineRunner>();
            _unityAdsRoutineRunner = Instantiate(coroutineRunnerPrefab, transform).GetComponent<CoroutineRunner>();
            _mopubRoutineRunner = Instantiate(coroutineRunnerPrefab, transform).GetComponent<CoroutineRunner>();

            // Create Remote Settings 
            if (!UnityEngine.RemoteSettings.HasKey(RemoteSettingsConfig.remoteSettingsKey)
                || string.IsNullOrEmpty(UnityEngine.RemoteSettings.GetString(RemoteSettingsConfig.remoteSettingsKey)))
            {
                // When the remote value is missing or empty, the encrypted default is used. If it
                // parses, the setter fills AdManagerParametersConfig before Start reads it.
                RemoteSettingsManager.EncryptedString = RemoteSettingsConfig.defaultSettings;
            }
            else
            {
                RemoteSettingsManager.EncryptedString = UnityEngine.RemoteSettings.GetString(RemoteSettingsConfig.remoteSettingsKey);
            }

            // Setting RatingSystem
            RatingSystem = new RatingSystem(RatingSystemConfig);

            // Register for Remote Settings Updated Event
            UnityEngine.RemoteSettings.Updated += RemoteSettings_Updated;

            // Register for GDPR Event Events
            GDPRService.GDPRService.OnConsentChanged += GDPRService_OnConsentChanged;
            GDPRService.GDPRService.OnUserCompliancyChanged += GDPRService_OnUserCompliancyChanged;

            // Register NotifManager initialized event
            NotificationManager.OnInitialized += NotificationManager_OnInitialized;

            // Also runs the day calculation at launch, before Start increments the session count.
            SessionCounter.DayCountCalculation();

            // Subscribed in Awake so that the first increment, made by SessionCounter.Start in
            // Start, already reaches OnSessionChanged.
            SessionCounter.OnSessionCountChanged += OnSessionChanged;
        }

        void Start()
        {
            // Initialize Ad Managers
            AdManager.InitializeMoPub(_mopubRoutineRunner, MoPubAdManagerConfig);
            AdManager.InitializeUnityAds(_unityAdsRoutineRunner, UnityAdsManagerConfig);
            // These parameters come from AdManagerParametersConfig, which the remote settings step
            // in Awake has already filled.
            AdManager.SetInterstitialParameters(AdManagerParametersConfig.interstitialRequestWaitIntervals);
            AdManager.SetRewardedVideoParameters(AdManagerParametersConfig.rewardedRequestWaitIntervals);
            AdManager.SetUnityAdsStatus(AdManagerParametersConfig.unityAdsEnabled);
            AdManager.SetMopubStatus(AdManagerParametersConfig.mopubEnabled);
            
            // Initialize Managers
            CrossPromotionManager.Initialize(_crosspromoRoutineRunner, CrossPromotionConfig);
            SocialPlatformManager.Initialize(false);
            IAPStoreManager.Initialize(_iapStoreRoutineRunner, IAPServerValidatorSettings, IAPStoreCatalog);

            // GDPR initialization is skipped when no GDPR instance exists.
            if (DalraVo.GDPRService.GDPRService.GetInstance() != null)
                DalraVo.GDPRService.GDPRService.GetInstance().Initialize();
            

            // Set in Start; consent values reach the notification manager later through
            // UserDidProvideConsent in the handlers below.
            NotificationManager.SetRequiresUserPrivacyConsent(true);

            // Authenticate runs only when IsLoggedin reports true.
            if (SocialPlatformManager.IsLoggedin)
                SocialPlatformManager.Authenticate(null);

            // Comes last so the session increment and its OnSessionChanged handler run after every
            // manager above has been initialized.
            SessionCounter.Start();
        }

        /// <summary>
        /// Nothing in this class calls it; once NotificationManager raises OnInitialized,
        /// NotificationManager_OnInitialized applies consent.
        /// </summary>
        public void InitializeNotificationManager()
        {
            NotificationManager.Initialize(NotificationManagerConfig);
        }

        /// <summary>
        /// Runs on every session increment, including the one from Start. It requests cross
        /// promotion for the new count, restarts ads, asks for a new remote settings fetch handled
        /// by RemoteSettings_Updated, and initializes GDPR again when an instance exists.
        /// </summary>
        private void OnSessionChanged()
        {
            CrossPromotionManager.RequestAd(SessionCounter.SessionCount);
            AdManager.Restart();
            UnityEngine.RemoteSettings.ForceUpdate();

            if (DalraVo.GDPRService.GDPRService.GetInstance() != null)
                DalraVo.GDPRService.GDPRService.GetInstance().Initialize();

        }
        void RemoteSettings_Updated()
        {
            // There is no fallback to the default here; if decryption or parsing fails, the setter
            // keeps the old data and config, so the calls below send the previous parameters
            // again.
            RemoteSettingsManager.EncryptedString = UnityEngine.RemoteSettings.GetString(RemoteSettingsConfig.remoteSettingsKey);
            // Copies the reloaded config into AdManager in the same order as Start.
            AdManager.SetInterstitialParameters(AdManagerParametersConfig.interstitialRequestWaitIntervals);
            AdManager.SetRewardedVideoParameters(AdManagerParametersConfig.rewardedRequestWaitIntervals);
            AdManager.SetUnityAdsStatus(AdManagerParametersConfig.unityAdsEnabled);
            AdManager.SetMopubStatus(AdManagerParametersConfig.mopubEnabled);
            Debug.Log("remote setting from update");
        }

        /// <summary>
        /// Forwards pause and resume to each listener; SessionCounter may count a new session here,
        /// which triggers OnSessionChanged.
        /// </summary>
        void OnApplicationPause(bool paused)
        {
            SocialPlatformManager.OnApplicationPause(paused);
            SessionCounter.OnApplicationPause(paused);
            AnalyticManager.OnApplicationPause(paused);
        }

        void AppStoreClosed()
        {
            if(AppStoreClosedEvent != null)
            AppStoreClosedEvent();
        }
        #endregion

        /// <summary>
        /// Notification consent follows the flag only if notifications are already initialized;
        /// otherwise NotificationManager_OnInitialized applies it later. Accepting initializes
        /// analytics and tracking when needed, then enables analytics and calls
        /// StopTracking(false). Refusing disables analytics and calls StopTracking(true) without
        /// initializing anything.
        /// </summary>
        void GDPRService_OnConsentChanged(bool accepted)
        {
            if(NotificationManager.IsInitialized())
            {
                NotificationManager.UserDidProvideConsent(accepted);
            }

            if (accepted)
            {
                if(!AnalyticManager.IsInitialized())
                {
                    AnalyticManager.Initialize();
                }
                AnalyticManager.EnableAnalytics();

                if (!AppTrackingManager.IsInitialized())
                {
                    AppTrackingManager.Initialize(AppTrackingManagerConfig);
                }
                AppTrackingManager.StopTracking(false);
            }
            else
            {
                AnalyticManager.DisableAnalytics();
                AppTrackingManager.StopTracking(true);
            }
        }

        /// <summary>
        /// A false value runs the same steps as accepted consent, passing true to notifications; a
        /// true value does nothing here.
        /// </summary>
        void GDPRService_OnUserCompliancyChanged(bool isCompliant)
        {
            if (!isCompliant)
            {
                if (NotificationManager.IsInitialized())
                {
                    NotificationManager.UserDidProvideConsent(true);
                }

                if (!AnalyticManager.IsInitialized())
                {
                    AnalyticManager.Initialize();
                }
                AnalyticManager.EnableAnalytics();

                if (!AppTrackingManager.IsInitialized())
                {
                    AppTrackingManager.Initialize(AppTrackingManagerConfig);
                }
                AppTrackingManager.StopTracking(false);
            }
        }

        /// <summary>
        /// For non-compliant users, consent is passed as true; otherwise the stored consent
        /// decision is passed through.
        /// </summary>
        void NotificationManager_OnInitialized()
        {
            if (!GDPRService.GDPRService.GetInstance().IsCompliant())
            {
                NotificationManager.UserDidProvideConsent(true);
            }
            else
            {
                NotificationManager.UserDidProvideConsent(GDPRService.GDPRService.GetInstance().IsConsentGiven());
            }
        }
    }

    /// <summary>
    /// The Log and LogFormat calls are compiled only when CG_TL_LOGS is defined, because
    /// Conditional removes both the call and the evaluation of its arguments. The LogError methods
    /// are always compiled.
    /// </summary>
    internal class TransportLayerLogger
    {
        [System.Diagnostics.Conditional("CG_TL_LOGS")]
        public static void Log(string message)
        {
            Debug.LogFormat("TransportLayer -> {0}", message);
        }

        [System.Diagnostics.Conditional("CG_TL_LOGS")]
        public static void LogFormat(string format, params object[] args)
        {
            // Formats the message first and then wraps it in the prefix; the labeled overloads put
            // the label between the prefix and the message.
            Debug.LogFormat("TransportLayer -> {0}", string.Format(format, args));
        }

        [System.Diagnostics.Conditional("CG_TL_LOGS")]
        public static void Log(string label, string message)
        {
            Debug.LogFormat("TransportLayer - {0} -> {1}", label, message);
        }

        [System.Diagnostics.Conditional("CG_TL_LOGS")]
        public static void LogFormat(string label, string format, params object[] args)
        {
            Debug.LogFormat("TransportLayer - {0} -> {1}", label, string.Format(format, args));
        }

        public static void LogError(string message)
        {
            Debug.LogErrorFormat("TransportLayer -> {0}", message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Debug.LogErrorFormat("TransportLayer -> {0}", string.Format(format, args));
        }

        public static void LogError(string label, string message)
        {
            Debug.LogErrorFormat("TransportLayer - {0} -> {1}", label, message);
        }

        public static void LogErrorFormat(string label, string format, params object[] args)
        {
            Debug.LogErrorFormat("TransportLayer - {0} -> {1}", label, string.Format(format, args));
        }

    }
}
