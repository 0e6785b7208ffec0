/*
 * MonoBehaviour singleton that counts app sessions in PlayerPrefs, holds the social and store
 * URLs, and keeps exactly one of four social buttons (YouTube, Instagram, Facebook, Twitter)
 * visible. A button click starts a coroutine that opens the page URL and waits. The first visit to
 * a platform unlocks its SkinItem and shows the congrats screen. NextPlatformButton then picks the
 * next button and reports which platforms are opened to analytics. OnApplicationPause sets
 * leftApp, which the coroutines read to tell whether opening the URL sent the app to the
 * background.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Utils : MonoBehaviour
{
    public delegate void SessionEvent();
    /// <summary>
    /// Raised by the SessionCount setter on every write, including the increment in Start.
    /// </summary>
    public static event SessionEvent OnSessionCountChanged;
    
    /// <summary>
    /// The single button left active. Start, ChangePlatformButton and NextPlatformButton reassign
    /// it after hiding all four buttons.
    /// </summary>
    private GameObject currentPlatformButton;

    /// <summary>
    /// Persisted SkinPlatform name of the visible button. It reads as an empty string until first
    /// written, and Start treats that as YouTube.
    /// </summary>
    public string CurrentPlatformButtonName
    {
        get => PlayerPrefs.GetString("CurrentPlatformButtonName", string.Empty);
        set => PlayerPrefs.SetString("CurrentPlatformButtonName", value);
    }

    /// <summary>
    /// True only when all four SkinItems report Opened. This switches NextPlatformButton from
    /// picking the first unopened platform to plain rotation.
    /// </summary>
    public bool AllPlatformOpened => (ytItem.Opened && insItem.Opened && fbItem.Opened && twItem.Opened);
    
    /// <summary>
    /// These static URLs are assigned only in Start, so they read null until a Utils instance has
    /// started.
    /// </summary>
    public static string StorePageURL { get { return storePageURL; } }
    public static string StorePageURLRate { get { return storePageURLRate; } }
    public static string FacebookPageURL { get { return facebookPageURL; } }
    public static string FacebookAppURL { get { return facebookAppURL; } }
    public static string TwitterPageURL { get { return twitterPageURL; } }
    public static string TwitterAppURL { get { return twitterAppURL; } }
    public static string YoutubePageURL { get { return youtubePageURL; } }
    public static string YoutubeAppURL { get { return youtubeAppURL; } }
    public static string InstagramPageURL { get { return instagramPageURL; } }
    public static string InstagramAppURL { get { return instagramAppURL; } }

    private void Awake()
    {
        // The first instance becomes the singleton and later ones destroy their GameObject. Awake
        // has no return after Destroy, so the frame rate line below still runs for a duplicate.
        if (instance == null)
            instance = this;
        else
            Destroy(gameObject);

        // Caps rendering at 60 frames per second for the whole app.
        Application.targetFrameRate = 60;
    }

    private void Start()
    {
        facebookPageURL = "https://www.facebook.com/examplestudio/";
        twitterPageURL = "https://twitter.com/intent/follow?screen_name=examplestudio";
        youtubePageURL = "https://www.youtube.com/examplestudio";
        instagramPageURL = "https://www.instagram.com/examplestudio";
        // Store links are built from the bundle identifier: one web URL and one market: scheme
        // URL.
        storePageURL = ("http://play.google.com/store/apps/details?id=" + Application.identifier);
        storePageURLRate = ("market://details?id=" + Application.identifier);
        facebookAppURL = "fb://page/000000000000000";
        twitterAppURL = "twitter://intent/follow?screen_name=examplestudio";
        youtubeAppURL = "https://youtube.com/examplestudio";
        instagramAppURL = "instagram://user?username=examplestudio";

        // Lets OnApplicationPause count resumes only after Start has run once.
        started = true;
        // Each Start counts one session and fires OnSessionCountChanged.
        SessionCount++;
        
        facebookButton.onClick.AddListener(OpenFacebookPage);
        twitterButton.onClick.AddListener(OpenTwitterPage);
        youtubeButton.onClick.AddListener(OpenYoutubePage);
        instagramButton.onClick.AddListener(OpenInstagramPage);
        
        // All four buttons are hidden so the branch below leaves exactly one active.
        twitterButton.gameObject.SetActive(false);
        facebookButton.gameObject.SetActive(false);
        youtubeButton.gameObject.SetActive(false);
        instagramButton.gameObject.SetActive(false);
        
        // A stored YouTube or an empty name selects YouTube, and Instagram and Facebook match by
        // name. Any other value, including Twitter or an unknown string, falls through to Twitter.
        if (CurrentPlatformButtonName.Equals(SkinPlatform.Youtube.ToString()) || string.IsNullOrEmpty(CurrentPlatformButtonName))
        {
            currentPlatformButton = youtubeButton.gameObject;
        }

        else if (CurrentPlatformButtonName.Equals(SkinPlatform.Instagram.ToString()))
        {
            currentPlatformButton = instagramButton.gameObject;
        }

        else if (CurrentPlatformButtonName.Equals(SkinPlatform.Facebook.ToString()))
        {
            currentPlatformButton = facebookButton.gameObject;
        }

        else
        {
            currentPlatformButton = twitterButton.gameObject;
        }
        
        currentPlatformButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Backed by the PlayerPrefs key AppSessionCount, default 0. Only this class can change it.
    /// </summary>
    public int SessionCount
    {
        get => PlayerPrefs.GetInt("AppSessionCount", 0);
        private set
        {
            PlayerPrefs.SetInt("AppSessionCount", value);
            if (OnSessionCountChanged != null) OnSessionCountChanged();
        }
    }
    
    /// <summary>
    /// On pause, this records the local time and sets leftApp. On resume after Start, it counts a
    /// new session only if the pause lasted at least 60 seconds. For example, 90 seconds away adds
    /// one, while 45 seconds does not.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            pauseTime = DateTime.Now;
            // The open-page coroutines read and clear this flag to detect that the app went to the
            // background.
            leftApp = true;
        }
        else
        {
            if (!started)
                return;

            var delta = (DateTime.Now - pauseTime).TotalSeconds;
            if (delta >= 60)
            {
                SessionCount++;
            }
        }
    }

    public void OpenFacebookPage()
    {
        // The opening flag blocks a second coroutine for the same platform while one is still
        // running. Analytics are sent only when the click comes from the Menu screen.
        if (!facebookPageOppening)
        {
            if (UIScreenController.Instance.CurrentScreenType == UIScreenType.Menu)
            {
                AnalyticUtility.SendEvent(AnalyticUtility.MainMenuFacebook);
                AnalyticUtility.LogUI_ButtonEvent("MainMenu", "Facebook");
            }


            StartCoroutine(OpenFacebookPageRoutine());
        }
    }

    /// <summary>
    /// Same guard and Menu-only analytics as OpenFacebookPage, for Twitter.
    /// </summary>
    public void OpenTwitterPage()
    {
        if (!twitterOppening)
        {
            if (UIScreenController.Instance.CurrentScreenType == UIScreenType.Menu)
            {
                AnalyticUtility.SendEvent(AnalyticUtility.MainMenuTwitter);
                AnalyticUtility.LogUI_ButtonEvent("MainMenu", "Twitter");
            }

            StartCoroutine(OpenTwitterPageRoutine());
        }
    }

    /// <summary>
    /// Same guard and Menu-only analytics as OpenFacebookPage, for YouTube.
    /// </summary>
    public void OpenYoutubePage()
    {
        if (!youtubeOppening)
        {
            if (UIScreenController.Instance.CurrentScreenType == UIScreenType.Menu)
            {
                AnalyticUtility.SendEvent(AnalyticUtility.MainMenuYoutube);
                AnalyticUtility.LogUI_ButtonEvent("MainMenu", "Youtube");
            }

            StartCoroutine(OpenYoutubePageRoutine());
        }
    }

    /// <summary>
    /// Same guard and Menu-only analytics as OpenFacebookPage, for Instagram.
    /// </summary>
    public void OpenInstagramPage()
    {
        if (!instagramOppening)
        {
            if (UIScreenController.Instance.CurrentScreenType == UIScreenType.Menu)
            {
                AnalyticUtility.SendEvent(AnalyticUtility.MainMenuInstagram);
                AnalyticUtility.LogUI_ButtonEvent("MainMenu", "Instagram");
            }

            StartCoroutine(OpenInstagramPageRoutine());
        }
    }

    /// <summary>
    /// When not all platforms are opened, this advances YouTube→Instagram→Facebook→Twitter→YouTube.
    /// It moves on only if the current platform's item is already opened. If no branch matches, the
    /// previous currentPlatformButton is shown again. When all are opened, the method does nothing
    /// and the buttons stay as they are.
    /// </summary>
    public void ChangePlatformButton()
    {
        if (!AllPlatformOpened)
        {
            twitterButton.gameObject.SetActive(false);
            facebookButton.gameObject.SetActive(false);
            youtubeButton.gameObject.SetActive(false);
            instagramButton.gameObject.SetActive(false);

            if (ytItem.Opened && CurrentPlatformButtonName == SkinPlatform.Youtube.ToString())
            {
                CurrentPlatformButtonName = SkinPlatform.Instagram.ToString();
                currentPlatformButton = instagramButton.gameObject;
            }

            else if (insItem.Opened && CurrentPlatformButtonName == SkinPlatform.Instagram.ToString())
            {
                CurrentPlatformButtonName = SkinPlatform.Facebook.ToString();
                currentPlatformButton = facebookButton.gameObject;
            }

            else if (fbItem.Opened && CurrentPlatformButtonName == SkinPlatform.Facebook.ToString())
            {
                CurrentPlatformButtonName = SkinPlatform.Twitter.ToString();
                currentPlatformButton = twitterButton.gameObject;
            }

            else if (twItem.Opened && CurrentPlatformButtonName == SkinPlatform.Twitter.ToString())
            {
                CurrentPlatformButtonName = SkinPlatform.Youtube.ToString();
                currentPlatformButton = youtubeButton.gameObject;
            }

            currentPlatformButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// With all four opened, the button rotates YouTube→Instagram→Facebook→Twitter. Any other
    /// stored name, including empty, goes to YouTube. Otherwise the first unopened platform in that
    /// order is shown. For example, if YouTube and Instagram are opened but Facebook is not,
    /// Facebook is shown.
    /// </summary>
    public void NextPlatformButton()
    {
        twitterButton.gameObject.SetActive(false);
        facebookButton.gameObject.SetActive(false);
        youtubeButton.gameObject.SetActive(false);
        instagramButton.gameObject.SetActive(false);
        
        if (AllPlatformOpened)
        {
            if (CurrentPlatformButtonName.Equals(SkinPlatform.Youtube.ToString()))
            {
                CurrentPlatformButtonName = SkinPlatform.Instagram.ToString();
                currentPlatformButton = instagramButton.gameObject;
                
            }
            else if (CurrentPlatformButtonName.Equals(SkinPlatform.Instagram.ToString()))
            {
                CurrentPlatformButtonName = SkinPlatform.Facebook.ToString();
                currentPlatformButton = facebookButton.gameObject;
            }
            else if (CurrentPlatformButtonName.Equals(SkinPlatform.Facebook.ToString()))
            {
                CurrentPlatformButtonName = SkinPlatform.Twitter.ToString();
                currentPlatformButton = twitterButton.gameObject;
            }
            else
            {
                CurrentPlatformButtonName = SkinPlatform.Youtube.ToString();
                currentPlatformButton = youtubeButton.gameObject;
            }
        }
        else
        {
            if (!IsPlatformPageOpened(SkinPlatform.Youtube))
            {
                CurrentPlatformButtonName = SkinPlatform.Youtube.ToString();
                currentPlatformButton = youtubeButton.gameObject;
            }
            else if (!IsPlatformPageOpened(SkinPlatform.Instagram))
            {
                CurrentPlatformButtonName = SkinPlatform.Instagram.ToString();
                currentPlatformButton = instagramButton.gameObject;
            }
            else if (!IsPlatformPageOpened(SkinPlatform.Facebook))
            {
                CurrentPlatformButtonName = SkinPlatform.Facebook.ToString();
                currentPlatformButton = facebookButton.gameObject;
            }
            else if (!IsPlatformPageOpened(SkinPlatform.Twitter))
            {
                CurrentPlatformButtonName = SkinPlatform.Twitter.ToString();
                currentPlatformButton = twitterButton.gameObject;
            }
            else
            {
                CurrentPlatformButtonName = SkinPlatform.Youtube.ToString();
                currentPlatformButton = youtubeButton.gameObject;
            }
        }
        
        currentPlatformButton.gameObject.SetActive(true);
        // Analytics get the updated opened set after every button change.
        SetUserSocialProperty();
    }

    /// <summary>
    /// Letters are added in the fixed order F, T, Y, I, whatever the order the pages were visited.
    /// For example, Facebook and YouTube give "FY", none gives an empty string, and all four give
    /// "FTYI".
    /// </summary>
    private void SetUserSocialProperty()
    {
        socialProperty = string.Empty;

        if (!AllPlatformOpened)
        {
            if (IsPlatformPageOpened(SkinPlatform.Facebook))
                socialProperty += "F";

            if (IsPlatformPageOpened(SkinPlatform.Twitter))
                socialProperty += "T";

            if (IsPlatformPageOpened(SkinPlatform.Youtube))
                socialProperty += "Y";

            if (IsPlatformPageOpened(SkinPlatform.Instagram))
                socialProperty += "I";
        }
        else
        {
            socialProperty = "FTYI";
        }

        AnalyticUtility.SetSocialProperty(socialProperty);
    }

    /// <summary>
    /// Answers from the SkinItem Opened state. An enum value not listed returns false.
    /// </summary>
    private bool IsPlatformPageOpened(SkinPlatform platform)
    {
        switch (platform)
        {
            case SkinPlatform.Facebook:
                return fbItem.Opened;
            case SkinPlatform.Twitter:
                return twItem.Opened;
            case SkinPlatform.Youtube:
                return ytItem.Opened;
            case SkinPlatform.Instagram:
                return insItem.Opened;
        }

        return false;
    }

    private void OpenPlatformPage(SkinPlatform platform)
    {
        // Writes 1 under a key built from the enum name, such as "FacebookPageOpened".
        // IsPlatformPageOpened does not read this key.
        PlayerPrefs.SetInt(string.Format("{0}PageOpened", platform), 1);
    }

    /// <summary>
    /// Opens the URL, then clears leftApp so only a pause after this point counts. It waits 0.75 s,
    /// plus 0.1 s more if no pause was seen. It then releases the opening flag, unlocks the item on
    /// the first visit only, and advances the button. WaitForSeconds uses scaled time, so with
    /// Time.timeScale at 0 the routine does not finish.
    /// </summary>
    public IEnumerator OpenFacebookPageRoutine()
    {
        Application.OpenURL(facebookPageURL);
        facebookPageOppening = true;
        leftApp = false;
        
        yield return new WaitForSeconds(0.75f);
        
        if (leftApp) leftApp = false;
        else yield return new WaitForSeconds(0.1f);
        
        facebookPageOppening = false;

        // Later visits skip the unlock and the congrats screen but still call NextPlatformButton.
        if (fbItem != null && !fbItem.Opened)
        {
            yield return new WaitForSeconds(0.1f);
            fbItem.OpenItem();
            UIScreenController.Instance.OpenCongratsScreen();
        }
        
        NextPlatformButton();
    }

    /// <summary>
    /// Same sequence as OpenFacebookPageRoutine, using twitterOppening and twItem.
    /// </summary>
    public IEnumerator OpenTwitterPageRoutine()
    {
        Application.OpenURL(twitterPageURL);
        twitterOppening = true;
        leftApp = false;
        
        yield return new WaitForSeconds(0.75f);

        if (leftApp) leftApp = false;
        else yield return new WaitForSeconds(0.1f);
        
        twitterOppening = false;

        if (twItem != null && !twItem.Opened)
        {
            yield return new WaitForSeconds(0.1f);
            twItem.OpenItem();
            UIScreenController.Instance.OpenCongratsScreen();
        }
        
        NextPlatformButton();
    }
    
    /// <summary>
    /// Same sequence as OpenFacebookPageRoutine, using youtubeOppening and ytItem.
    /// </summary>
    public IEnumerator OpenYoutubePageRoutine()
    {
        Application.OpenURL(youtubePageURL);
        youtubeOppening = true;
        leftApp = false;
        
        yield return new WaitForSeconds(0.75f);

        if (leftApp) leftApp = false;
        else yield return new WaitForSeconds(0.1f);
        
        youtubeOppening = false;

        if (ytItem != null && !ytItem.Opened)
        {
            yield return new WaitForSeconds(0.1f);
            ytItem.OpenItem();
            UIScreenController.Instance.OpenCongratsScreen();
        }
        
        NextPlatformButton();
    }

    /// <summary>
    /// Same sequence as OpenFacebookPageRoutine, using instagramOppening and insItem.
    /// </summary>
    public IEnumerator OpenInstagramPageRoutine()
    {
        Application.OpenURL(instagramPageURL);
        instagramOppening = true;
        leftApp = false;
        
        yield return new WaitForSeconds(0.75f);

        if (leftApp) leftApp = false;
        else yield return new WaitForSeconds(0.1f);
        
        instagramOppening = false;
        
        if (insItem != null && !insItem.Opened)
        {
            yield return new WaitForSeconds(0.1f);
            insItem.OpenItem();
            UIScreenController.Instance.OpenCongratsScreen();
        }
        
        NextPlatformButton();
    }

    /// <summary>
    /// Local time of the last pause, compared on resume for the 60-second session rule.
    /// </summary>
    private DateTime pauseTime;
    /// <summary>
    /// Shared by all four routines: OnApplicationPause sets it and each routine clears it.
    /// </summary>
    private bool leftApp;
    private string socialProperty;
    private static string storePageURL;
    private static string storePageURLRate;
    private static string facebookPageURL;
    private static string facebookAppURL;
    private static string twitterPageURL;
    private static string twitterAppURL;
    private static string youtubePageURL;
    private static string youtubeAppURL;
    private static string instagramPageURL;
    private static string instagramAppURL;
    /// <summary>
    /// Each flag is true from OpenURL until the routine's wait ends, and guards the matching Open
    /// method.
    /// </summary>
    private bool facebookPageOppening;
    private bool twitterOppening;
    private bool youtubeOppening;
    private bool instagramOppening;
    private bool started;

    /// <summary>
    /// Inspector-assigned items whose Opened state drives the button rotation and the analytics
    /// letters.
    /// </summary>
    public SkinItem fbItem;
    public SkinItem twItem;
    public SkinItem ytItem;
    public SkinItem insItem;

    public Button twitterButton;
    public Button facebookButton;
    public Button youtubeButton;
    public Button instagramButton;

    public GameObject gameAnalyticObject;
    public GameObject iapObjectContainer;

    /// <summary>
    /// Set in Awake by the first instance.
    /// </summary>
    public static Utils instance;
}
