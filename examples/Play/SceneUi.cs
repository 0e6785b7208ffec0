/*
 * Builds the main UI: an EventSystem, a 1920 by 1080 canvas with a UIScreenController, every
 * screen it switches between, notifications, the power-up animation and the screenshot capture
 * objects. Screens are made inactive and wired by the Screen, Popup and per-screen builders.
 * Popups carries the two skin popups from their creation to the skin items and the menu that use
 * them. Order matters: the popups come before SkinScreen, and SkinScreen before MenuScreen,
 * because MenuScreen finds SkinItems with FindObjectsOfType, which sees only active objects, and
 * the skin screen stays active only until the first frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalraVo.Achievement;
using DalraVo.Character;
using Stores;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scene
    {
        /// <summary>The canvas: the screens UIScreenController switches between, the HUD, pop-ups and notifications.</summary>
        static void BuildUi()
        {
            // The EventSystem comes first; Host builds its pointer events from
            // EventSystem.current.
            Obj("EventSystem", null).Add<EventSystem>();
            var canvasObject = Ui("Canvas", null, typeof(Canvas), typeof(CanvasScaler));
            var canvas = canvasObject.transform;
            var rect = (RectTransform)canvas;
            // A 1920 by 1080 rect centred at (960, 540) covers 0 to 1920 and 0 to 1080 in world
            // units, so a widget's world position reads as a pixel position, which Host uses as
            // the pointer position.
            rect.sizeDelta = new Vector2(1920, 1080);
            rect.position = new Vector3(960, 540, 0);
            values.uiCanvasRect = rect;
            var controller = canvasObject.Add<UIScreenController>();

            // The popups are made before the skin screen and menu, which both take them.
            var popups = new Popups();
            controller.firstScreen = Screen<FirstScreen>("FirstScreen", canvas);
            controller.tutorialScreen = Tutorial(canvas);
            controller.loadingScreen = Screen<LoadingScreen>("LoadingScreen", canvas);
            controller.gameScreen = GameScreen(canvas);
            controller.resultScreen = Screen<EndGameScreen>("ResultScreen", canvas);
            controller.screenshotScreen = Screen<ShareScreenshotScreen>("ShareScreenshotScreen", canvas);
            controller.congratsScreen = Screen<CongratsScreen>("CongratsScreen", canvas);
            controller.achievementScreen = AchievementScreen(canvas);
            popups.trySkin = Popup<TrySkinPopup>("TrySkinPopup", canvas);
            popups.rewardedSkin = Popup<RewardedSkinPopup>("RewardedSkinPopup", canvas);
            controller.skinsScreen = SkinScreen(canvas, popups);
            // The menu comes after the skin screen: it looks up the active SkinItems, which exist
            // only while the skin screen is still active at load.
            controller.menuScreen = MenuScreen(canvas, popups);
            controller.connectionLostScreen = Ui("ConnectionLostScreen", canvas);
            // The connection-lost screen is a plain object, hidden until the controller shows it.
            controller.connectionLostScreen.SetActive(false);

            var notifications = Ui("NotificationSystem", canvas).Add<NotificationSystem>().Wire().Data("NotificationSystem");
            // The notification animator gets a looping Idle state and a 1.5 s popup clip given
            // Idle as its third argument.
            notifications.NotificationAnimController.gameObject.Animate(Controller("Idle", Loop("Idle", 1f), Clip("NotificationPopupAnim", 1.5f, "Idle")));
            Ui("NotificationScreen", canvas, typeof(CanvasGroup)).Add<NotificationScreen>().Wire();
            Ui("DamageScreen", canvas).Add<DamageScreen>().Wire();

            var powerUps = Ui("PowerUpAnim", canvas).Add<PowerUpAnimScript>().Data("PowerUpAnimScript");
            // The CanvasGroup and icon are set before Wire; the icon list is read only after it.
            powerUps._canvas = powerUps.gameObject.Add<CanvasGroup>();
            powerUps.PowerUpIcon = Ui<Image>("PowerUpIcon", powerUps.transform).rectTransform;
            powerUps.Wire();
            // Each power-up icon takes the art named after its type plus "Icon", so a type X uses
            // "XIcon".
            foreach (var icon in powerUps.powerUpIcons) icon.Icon = Art(icon.Type + "Icon");

            var capture = Obj("CaptureScreenshot", null).Add<CaptureScreenshot>().Wire();
            var second = Obj("ScreenshotCamera", null, typeof(Camera));
            // The screenshot camera and skinshot canvas stay inactive until a capture uses them.
            second.SetActive(false);
            var skinshot = Ui("SkinshotCanvas", capture.transform);
            skinshot.SetActive(false);
            capture.Set("secondaryCamera", second.GetComponent<Camera>())
                .Set("capturedTexture", new RenderTexture(UnityEngine.Screen.width, UnityEngine.Screen.height, 24))
                .Set("cs", canvasObject.GetComponent<CanvasScaler>())
                .Set("iconTexture", new Texture2D(64, 64))
                .Set("skinshotCanvas", skinshot.Add<SkinshotCanvas>().Wire());
            // The scoreboard canvas is read back from the capture component after wiring, then
            // hidden, and given the scoreboard.
            var scoreboardCanvas = (GameObject)Get(capture, "screenshotCanvasObject");
            scoreboardCanvas.SetActive(false);
            Ui("Scoreboard", scoreboardCanvas.transform).Add<ScreenshotScoreboard>().Wire();
        }

        /// <summary>
        /// Carries the two skin popups from BuildUi to the skin items that open them.
        /// </summary>
        class Popups
        {
            public TrySkinPopup trySkin;
            public RewardedSkinPopup rewardedSkin;
        }

        /// <summary>A screen: inactive until UIScreenController opens it; its widgets come from its fields.</summary>
        static T Screen<T>(string name, Transform canvas, params string[] boxed) where T : MonoBehaviour
        {
            var go = Ui(name, canvas);
            go.SetActive(false);
            return go.Add<T>().Wire(boxed);
        }

        static T Popup<T>(string name, Transform canvas) where T : MonoBehaviour
        {
            var go = Ui(name, canvas);
            go.SetActive(false);
            // The popup animator holds Idle, SpinFree and SpinAd0 to SpinAd6: nine states, all 2 s
            // except Idle.
            go.Animate(Controller("Idle", new[] { Loop("Idle", 1f), Clip("SpinFree", 2f) }.Concat(Enumerable.Range(0, 7).Select(i => Clip("SpinAd" + i, 2f))).ToArray()));
            return go.Add<T>().Wire();
        }

        static TutorialScreen Tutorial(Transform canvas)
        {
            var go = Ui("TutorialScreen", canvas);
            go.SetActive(false);
            var pages = Ui("Pages", go.transform);
            var tutorial = go.Add<TutorialScreen>();
            // The page container is set before Wire.
            tutorial.mobilePageContainer = pages.transform;
            tutorial.Wire();
            // Three pages: the first has only Next, the second Next and Prev, the third only Prev.
            var text = new[] { "Move with the stick on the left.", "Attack with the big button; the small one collects and switches weapons.", "Stay inside the closing border and be the last one alive." };
            for (int i = 0; i < text.Length; i++)
            {
                var page = Ui("Page" + (i + 1), pages.transform);
                Ui<TextMeshProUGUI>("Text", page.transform).text = text[i];
                // Each page carries its buttons: Next on all but the last, Prev on all but the first.
                if (i < text.Length - 1) MakeButton("NextButton", page.transform, tutorial.OpenNextPage);
                if (i > 0) MakeButton("PrevButton", page.transform, tutorial.OpenPrevPage);
                // Every page starts hidden; the tutorial chooses which one to show.
                page.SetActive(false);
            }
            var action = MakeButton("ActionButton", go.transform, tutorial.Handle_ActionButton);
            // The action text, present once Wire has run, moves under the action button and keeps
            // its local layout.
            tutorial.actionMobileButtonText.transform.SetParent(action.transform, false);
            return tutorial;
        }

        static GameScreen GameScreen(Transform canvas)
        {
            var go = Ui("GameScreen", canvas);
            go.SetActive(false);
            var screen = go.Add<GameScreen>();
            screen.topRight = Ui("TopRight", go.transform, typeof(CanvasGroup)).transform as RectTransform;
            screen.topLeft = Ui("TopLeft", go.transform, typeof(CanvasGroup)).transform as RectTransform;
            screen.areaIndicator = Ui("AreaIndicator", go.transform).transform as RectTransform;
            // The indicator starts at 150 by 150; Host's [area] line divides the current width by
            // GameScreen's recorded initial size.
            screen.areaIndicator.sizeDelta = new Vector2(150, 150);
            screen.screenshotAnim = Ui("ScreenshotAnim", go.transform).Animate(Controller("TakeScreenshot", Clip("TakeScreenshot", 1f)));
            // One PowerUpItem per PowerUpType value, typed before Wire and hidden until that
            // power-up applies.
            screen.powerUps = Enum.GetValues(typeof(PowerUpType)).Cast<PowerUpType>().Select(t =>
            {
                var item = Ui(t + "PowerUp", go.transform).Add<PowerUpItem>().Set("powerUpType", t).Wire();
                item.gameObject.SetActive(false);
                return item;
            }).ToList();
            screen.Wire("easterEggCount", "goldenEggCount", "halloweenCandy");
            // Hud runs after Wire and reads ControllerContainer from the screen.
            Hud(screen);
            return screen;
        }

        /// <summary>The controls: analog stick, attack, collect/switch and boost buttons, and their cool-down notifiers.</summary>
        static void Hud(GameScreen screen)
        {
            var controls = screen.ControllerContainer.transform;

            var background = Ui<Image>("AnalogBackground", controls);
            background.rectTransform.sizeDelta = new Vector2(300, 300);
            // A 300 by 300 pad at (-650, -300), lower left. Its child holds the AnalogController,
            // so Host's FeedStick takes this background as the drag origin.
            background.rectTransform.anchoredPosition = new Vector2(-650, -300);
            var stickImage = Ui<Image>("Analog", background.transform);
            var stick = stickImage.gameObject.Add<AnalogController>();
            stick.Set("jsBackground", background).Set("analogstick", stickImage).Set("analogType", AnalogType.Move).Wire();

            var primary = Ui("PrimaryButton", controls).Add<PrimaryButton>();
            // The button positions are local, on the right side of the controls.
            primary.transform.localPosition = new Vector3(700, -300, 0);
            primary.Wire();

            var secondary = Ui("SecondaryButton", controls, typeof(Image)).Add<SecondaryButton>();
            secondary.transform.localPosition = new Vector3(500, -350, 0);
            secondary.buttonImage = secondary.GetComponent<Image>();
            secondary.button = secondary.gameObject.Add<Button>();
            // The Button tints the secondary button's own image.
            secondary.button.targetGraphic = secondary.buttonImage;
            secondary.Wire();

            var boost = Ui("BoostButton", controls).Add<BoostButton>();
            boost.transform.localPosition = new Vector3(700, -100, 0);
            boost.Wire();

            // The player gets these controls and notifiers.
            var p = player;
            p.primaryButton = primary;
            p.secondaryButton = secondary;
            p.boostButton = boost;
            // Each cool-down notifier is wired, then hidden until a cool-down runs.
            p.reloadCoolDown = Hidden(Ui("ReloadCoolDown", controls).Add<ReloadCoolDownNotifierItem>().Wire());
            p.boostCoolDown = Hidden(Ui("BoostCoolDown", controls).Add<CoolDownNotifierItem>().Wire());
            p.dropCooldown = Hidden(Ui("DropCoolDown", controls).Add<DropNotifier>().Wire());
            // The inventory sits in the top-left corner of the game screen.
            p.InventoryContainer = Ui("Inventory", screen.topLeft).Add<WebGlInventory>().Wire();
        }

        /// <summary>
        /// Hides a GameObject or a component's GameObject and returns the argument unchanged, so it
        /// can wrap a builder call: Hidden(MakeButton(...)) still yields the Button.
        /// </summary>
        static T Hidden<T>(T c) where T : Object
        {
            (c as GameObject ?? ((Component)(Object)c).gameObject).SetActive(false);
            return c;
        }

        static AchievementScreen AchievementScreen(Transform canvas)
        {
            var go = Ui("AchievementScreen", canvas);
            go.SetActive(false);
            var screen = go.Add<AchievementScreen>();
            // The lock panel starts hidden, with its close and store buttons inside it.
            screen.WebGlLock = Hidden(Ui("WebGlLock", go.transform));
            screen.LockClose = MakeButton("LockClose", screen.WebGlLock.transform);
            screen.googlePlayButton = MakeButton("googlePlayButton", screen.WebGlLock.transform);
            screen.appStoreButton = MakeButton("appStoreButton", screen.WebGlLock.transform);

            var ranking = Ui("RankingPanel", go.transform).Add<RankingPanel>();
            // The rank light and badge each get an Idle loop plus clips given Idle as their third
            // argument.
            ranking.RankLightAnim = Ui("RankLight", ranking.transform, typeof(CanvasGroup)).Animate(Controller("Idle", Loop("Idle", 1f), Clip("LightOpen", 1f, "Idle")));
            ranking.RankBadgeAnim = Ui("RankBadge", ranking.transform).Animate(Controller("Idle", Loop("Idle", 1f), Clip("LevelChangeAnim", 1f, "Idle"), Clip("FadeOutBadge", 0.5f, "Idle"), Clip("NewBadgeAnim", 0.5f, "Idle")));
            // Three closed-badge images.
            ranking.ClosedBadges = Enumerable.Range(0, 3).Select(i => Ui<Image>("ClosedBadge" + i, ranking.transform)).ToArray();
            screen.RankingPanel = ranking.Wire();

            var panel = Ui("AchievementPanel", go.transform).Add<AchievementPanel>();
            panel.achievementItemContainer = Ui("Items", panel.transform).transform;
            // One item per AchievementData asset under Resources/Achievements: five assets give
            // Achievement0 to Achievement4.
            int count = Resources.LoadAll<AchievementData>("Achievements").Length;
            for (int i = 0; i < count; i++)
            {
                var item = Ui("Achievement" + i, panel.achievementItemContainer).Add<AchievementItem>();
                item.LevelText = Ui<TextMeshProUGUI>("LevelText", item.transform);
                item.LevelText.gameObject.Animate(Controller("Idle", Loop("Idle", 1f), Clip("LevelChangeAnim", 0.5f, "Idle")));
                item.Wire();
            }
            screen.AchievementPanel = panel;
            screen.CurrencyPanel = StarPanel(go.transform);

            var star = Prefab("AnimStar");
            star.AddComponent<RectTransform>();
            star.Add<Image>();
            // The star prefab gets a rect, an image and a StarAnim with a move clip and a 0.3 s
            // die clip.
            star.Add<StarAnim>().StarAnimController = star.Animate(Controller("CollectibleStarMove", Clip("CollectibleStarMove", 1f), Clip("CollectibleStarDie", 0.3f)));
            screen.AnimStarPrefab = star;
            // The three named fields are passed to Wire.
            return screen.Wire("easterEggText", "goldenEggText", "halloweenCandyText");
        }

        /// <summary>The star panel: the saved star total.</summary>
        static CurrencyPanel StarPanel(Transform parent)
        {
            var go = Ui("StarPanel", parent);
            // The panel's Idle loop and 0.5 s change clip are set up before the CurrencyPanel is
            // added and wired.
            go.Animate(Controller("Idle", Loop("Idle", 1f), Clip("CurrencyInfoChange", 0.5f, "Idle")));
            return go.Add<CurrencyPanel>().Wire();
        }

        static SkinScreen SkinScreen(Transform canvas, Popups popups)
        {
            // Active at load: SkinCollection finds its items among the active children when it starts (the first frame);
            // then it goes off until the menu opens it.
            var go = Ui("SkinScreen", canvas);
            // The handler removes itself, so the skin screen goes inactive once, on the first
            // BeforeUpdate; off is declared first so the lambda can refer to it.
            Action off = null;
            off = () =>
            {
                Engine.BeforeUpdate -= off;
                go.SetActive(false);
            };
            Engine.BeforeUpdate += off;
            var screen = go.Add<SkinScreen>();
            screen.container = Ui("Skins", go.transform, typeof(GridLayoutGroup)).transform as RectTransform;
            screen.Wire();
            var skins = skinStore.skins;
            var items = new List<SkinItem>();
            for (int i = 0; i < skins.Count; i++)
            {
                var item = Ui("Skin" + i, screen.container).Add<SkinItem>();
                item.skinIndex = i;
                item.skinData = skins[i];
                // The season comes from the condition's name; see Season.
                item.skinSeason = Season(skins[i].skinCondition);
                item.condition = skins[i].skinCondition;
                // A single card-holder image serves as the item's holder pieces.
                item.CardHolderPieces = new[] { Ui<Image>("CardHolder", item.transform) };
                // Four share images, Share0 to Share3.
                item.shareButtonImages = Enumerable.Range(0, 4).Select(n => Art("Share" + n)).ToArray();
                item.RewardedSkinPopup = popups.rewardedSkin;
                item.tryPopup = popups.trySkin;
                // Widgets that the item shows by its kind and state start hidden, grouped as the item switches them.
                var type = skins[i].skinType;
                item.MultipleSkinButtons = Hidden(Ui("MultipleSkinButtons", item.transform));
                item.nextButton = MakeButton("nextButton", item.MultipleSkinButtons.transform);
                item.prevButton = MakeButton("prevButton", item.MultipleSkinButtons.transform);
                item.conditionArea = Hidden(Ui("conditionArea", item.transform));
                item.conditionText = Ui<TextMeshProUGUI>("conditionText", item.conditionArea.transform);
                item.conditionRemaining = Ui<TextMeshProUGUI>("conditionRemaining", item.conditionArea.transform);
                item.onlyInMobile = Hidden(Ui("onlyInMobile", item.transform));
                item.googlePlayButton = MakeButton("googlePlayButton", item.onlyInMobile.transform);
                item.appStoreButton = MakeButton("appStoreButton", item.onlyInMobile.transform);
                item.WebMessageText = Ui("WebMessageText", item.onlyInMobile.transform);
                item.WatchAdButton = Hidden(MakeButton("WatchAdButton", item.transform));
                item.TryButton = MakeButton("TryButton", item.transform);
                // Try shows only for Condition skins, share only for Shareable ones.
                item.TryButton.gameObject.SetActive(type == SkinType.Condition);
                item.shareButton = MakeButton("shareButton", item.transform);
                item.shareButton.gameObject.SetActive(type == SkinType.Shareable);
                item.Wire();
                // These five widgets exist only after Wire and all start hidden.
                foreach (var hidden in new[] { item.newBanner, item.selectedPanel, item.selectedButton, item.lockImage, item.Lock }) hidden.SetActive(false);
                items.Add(item);
            }
            // SkinCollection takes its items from this container.
            skinCollection.skinContainer = screen.container;
            return screen;
        }

        /// <summary>
        /// Matches are case-sensitive and checked in order: "Easter" first, then "Halloween" or
        /// "Zombie", then "Winter", "Yeti" or "Season"; anything else is Classic.
        /// </summary>
        static SkinItem.SkinSeason Season(SkinCondition condition)
        {
            string name = condition.ToString();
            if (name.Contains("Easter")) return SkinItem.SkinSeason.EasterEvent;
            if (name.Contains("Halloween") || name.Contains("Zombie")) return SkinItem.SkinSeason.HalloweenEvent;
            if (name.Contains("Winter") || name.Contains("Yeti") || name.Contains("Season")) return SkinItem.SkinSeason.WinterEvent;
            return SkinItem.SkinSeason.Classic;
        }

        static MenuScreen MenuScreen(Transform canvas, Popups popups)
        {
            var menu = Screen<MenuScreen>("MenuScreen", canvas);
            // The menu gets its own star panel, separate from the achievement screen's.
            StarPanel(menu.transform);

            var utils = Obj("Utils", null).Add<Utils>();
            utils.iapObjectContainer = Obj("IAP", utils.transform);
            // Always awake, so that it hears the store come up; its buttons are on the menu.
            var iap = utils.iapObjectContainer.Add<IAPHandler>();
            iap.NoAdsButton = MakeButton("NoAdsButton", menu.transform);
            iap.RestorePurchaseButton = MakeButton("RestorePurchaseButton", menu.transform);
            utils.facebookButton = MakeButton("FacebookButton", menu.transform);
            utils.twitterButton = MakeButton("TwitterButton", menu.transform);
            utils.youtubeButton = MakeButton("YoutubeButton", menu.transform);
            utils.instagramButton = MakeButton("InstagramButton", menu.transform);
            // Needs exactly one active shareable SkinItem per platform: a duplicate makes
            // ToDictionary throw, and a missing one of the four makes the lookups below throw.
            var shareable = Object.FindObjectsOfType<SkinItem>().Where(i => i.skinData.skinType == SkinType.Shareable).ToDictionary(i => i.skinData.skinPlatform);
            utils.fbItem = shareable[SkinPlatform.Facebook];
            utils.twItem = shareable[SkinPlatform.Twitter];
            utils.ytItem = shareable[SkinPlatform.Youtube];
            utils.insItem = shareable[SkinPlatform.Instagram];
            // The GameAnalytics object is a plain child of Utils.
            utils.gameAnalyticObject = Obj("GameAnalytics", utils.transform);

            var flyer = Ui("EventFlyer", menu.transform);
            // The event flyer's open and close clips are given Idle as their third argument.
            flyer.Animate(Controller("Idle", Loop("Idle", 1f), Clip("EventPopupOpen", 0.5f, "Idle"), Clip("EventPopupClose", 0.5f, "Idle")));
            flyer.Add<EventFlyerController>().Wire();
            return menu;
        }
    }
}
