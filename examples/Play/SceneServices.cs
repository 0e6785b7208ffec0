/*
 * Builds the scene's service objects: a coroutine runner prefab, a TransportLayer filled with
 * configs loaded from Resources, a GDPRService on its own canvas, and a RemoteSettingsUtility
 * given the general game config. The runner is made first so it can be handed to TransportLayer as
 * coroutineRunnerPrefab. GDPR dialogs come from Dialog<T>, which creates each one inactive and
 * adds only the buttons its type declares, and the finished GDPR object is then handed to
 * TransportLayer.
 */
using DalraVo.GDPRService;
using DalraVo.TransportLayer;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scene
    {
        /// <summary>TransportLayer (first, as its ScriptOrder says) with its configs and coroutine runner, the GDPR service with its dialogs, remote settings.</summary>
        static void BuildServices()
        {
            // The runner exists before TransportLayer so it can be assigned to
            // coroutineRunnerPrefab below.
            var runner = Prefab("CoroutineRunner", typeof(CoroutineRunner));

            var tl = Obj("TransportLayer", null).Add<TransportLayer>();
            tl.IAPServerValidatorSettings = Resources.Load<IAPServerValidatorSettings>("IAPServerValidatorSettings");
            tl.IAPStoreCatalog = Resources.Load<IAPStoreCatalog>("IAPStoreCatalog");
            // One config asset serves both Android and iOS; the same holds for the Unity Ads
            // config below.
            tl.AndroidMoPubAdManagerConfig = tl.IOSMoPubAdManagerConfig = Resources.Load<MoPubAdManagerConfig>("MoPubAdManagerConfig");
            tl.AndroidUnityAdsManagerConfig = tl.IOSUnityAdsManagerConfig = Resources.Load<UnityAdsManagerConfig>("UnityAdsManagerConfig");
            tl.AdManagerParametersConfig = Resources.Load<AdManagerParametersConfig>("AdManagerParametersConfig");
            tl.CrossPromotionConfig = Resources.Load<CrossPromotionConfig>("CrossPromotionConfig");
            tl.NotificationManagerConfig = Resources.Load<NotificationManagerConfig>("NotificationManagerConfig");
            tl.AppTrackingManagerConfig = Resources.Load<AppTrackingManagerConfig>("AppTrackingManagerConfig");
            tl.RemoteSettingsConfig = Resources.Load<RemoteSettingsConfig>("RemoteSettingsConfig");
            tl.RatingSystemConfig = Resources.Load<RatingSystemConfig>("RatingSystemConfig");
            tl.coroutineRunnerPrefab = runner;

            var canvas = Ui("GDPRCanvas", null, typeof(Canvas));
            // Sorting order 100 draws the GDPR dialogs above canvases left at the default 0, such
            // as the main canvas.
            canvas.GetComponent<Canvas>().sortingOrder = 100;
            var gdpr = Obj("GDPRService", canvas.transform).Add<GDPRService>();
            // Each Set names a GDPRService field and gives its value; the chain runs on the same
            // service.
            gdpr.Set("gdprConfig", Resources.Load<GDPRConfig>("GDPRConfig"))
                .Set("termsOfUse", Resources.Load<TextAsset>("GDPR/TermsOfUse"))
                .Set("privacyPolicy", Resources.Load<TextAsset>("GDPR/PrivacyPolicy"))
                .Set("consentInformation", Resources.Load<TextAsset>("GDPR/ConsentInformation"))
                .Set("dialog", Dialog<SimpleDialog>("Dialog", canvas.transform))
                .Set("smallDialog", Dialog<SimpleDialog>("SmallDialog", canvas.transform))
                .Set("dataRequestDialog", Dialog<FormDialog>("DataRequestDialog", canvas.transform))
                .Set("toggleDialog", Dialog<ToggleDialog>("ToggleDialog", canvas.transform))
                .Set("loadingOverlay", Ui("LoadingOverlay", canvas.transform).transform);
            // The three arrays line up by index: entry 0 is the privacy tab and entry 1 is the
            // terms tab.
            var settings = Dialog<MultiTabDialog>("SettingsDialog", canvas.transform);
            settings.Set("tabButtons", new[] { MakeButton("PrivacyTab", settings.transform), MakeButton("TermsTab", settings.transform) })
                .Set("tabTitleTexts", new[] { Ui<Text>("PrivacyTabTitle", settings.transform), Ui<Text>("TermsTabTitle", settings.transform) })
                .Set("tabContentTexts", new[] { Ui<Text>("PrivacyContent", settings.transform), Ui<Text>("TermsContent", settings.transform) });
            gdpr.Set("settingsDialog", settings);
            // TransportLayer gets the GDPR object only after all its dialogs are filled in.
            tl.GDPRObject = gdpr.gameObject;

            var config = Resources.Load<GeneralGameConfig>("GeneralGameConfig");
            Obj("RemoteSettingsUtility", null).Add<RemoteSettingsUtility>().Set("_generalConfig", config);
        }

        static T Dialog<T>(string name, Transform parent) where T : BaseDialog
        {
            var go = Ui(name, parent);
            // Dialogs start hidden until the service opens them.
            go.SetActive(false);
            var dialog = go.Add<T>();
            foreach (var button in new[] { "positive", "negative", "neutral" })
            {
                // Only buttons the dialog type declares as a non-public instance field are built;
                // the others are skipped.
                if (dialog.GetType().GetField(button + "Button", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic) == null) continue;
                var b = MakeButton(button + "Button", go.transform);
                // Each button gets a Text child, and both are stored under the prefix, for example
                // "positiveButton" and "positiveButtonText".
                dialog.Set(button + "Button", b).Set(button + "ButtonText", Ui<Text>(button + "ButtonText", b.transform));
            }
            // Wire runs last, after the buttons are set.
            return dialog.Wire();
        }
    }
}
