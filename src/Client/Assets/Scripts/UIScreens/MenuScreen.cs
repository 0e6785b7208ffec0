using DalraVo.TransportLayer;
using UnityEngine;
using UnityEngine.UI;

// The main menu: play (classic, or the running event when event play is on), start stronger after a rewarded video,
// how to play, skins, achievements, leaderboards and the event-play switch. Its full-screen background also covers the map while
// GameManager.MapCreating builds one.
public class MenuScreen : UIScreen
{
    public Button playButton;
    public Button startStrongerButton;
    public Button howToPlayButton;
    public Button skinsButton;
    public Button achievementsButton;
    public Button leaderboardButton;
    public Toggle eventPlayToggle;

    public Image backgroundImage;

    private void Awake()
    {
        playButton.onClick.AddListener(Handle_PlayButton);
        startStrongerButton.onClick.AddListener(Handle_StartStrongerButton);
        howToPlayButton.onClick.AddListener(Handle_HowToPlayButton);
        skinsButton.onClick.AddListener(Handle_SkinsButton);
        achievementsButton.onClick.AddListener(Handle_AchievementsButton);
        leaderboardButton.onClick.AddListener(SocialPlatformUtilities.ShowLeaderboard);
        eventPlayToggle.onValueChanged.AddListener(Handle_EventPlayToggle);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        TransportLayer.AdManager.OnRewardedVideoShowEvent += AdManager_OnStartStrongerAdWatched;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        TransportLayer.AdManager.OnRewardedVideoShowEvent -= AdManager_OnStartStrongerAdWatched;
    }

    protected override void ShowScreen()
    {
        base.ShowScreen();

        // The switch only means something while an event runs.
        eventPlayToggle.gameObject.SetActive(ClownEvents.Instance.CurrentEvent.isEnable);
        eventPlayToggle.SetIsOnWithoutNotify(GameManager.Instance.isEventPlayActive);

        // Push notifications start the first time the menu opens; later starts initialise them in GameManager.Start.
        if (!DataManager.NotificationInitializedFirstTime)
        {
            TransportLayer.Instance.InitializeNotificationManager();
            DataManager.NotificationInitializedFirstTime = true;
        }
    }

    // The background is opaque while a map is being built, transparent when it is done.
    public void StartBackgroundLoading(Color color)
    {
        backgroundImage.color = color;
        backgroundImage.gameObject.SetActive(color.a > 0f);
    }

    private void Handle_PlayButton()
    {
        StartMatch(false);
    }

    private void Handle_StartStrongerButton()
    {
        if (AdUtilities.HasRewardedVideo())
        {
            TransportLayer.AdManager.ShowRewardedVideo(AdUtilities.RewardedAdUnitId, AdUtilities.RewardedAd.StartStronger.ToString());
        }
    }

    private void Handle_HowToPlayButton()
    {
        TutorialScreen.from = 0;
        UIScreenController.Instance.OpenTutorialScreen();
    }

    private void Handle_SkinsButton()
    {
        UIScreenController.Instance.OpenSkinsScreen();
    }

    private void Handle_AchievementsButton()
    {
        UIScreenController.Instance.OpenAchievementScreen();
    }

    private void Handle_EventPlayToggle(bool isOn)
    {
        GameManager.Instance.isEventPlayActive = isOn;
    }

    private void AdManager_OnStartStrongerAdWatched(string adUnitId, string from, AdResult result)
    {
        if (from.Equals(AdUtilities.RewardedAd.StartStronger.ToString()) && result == AdResult.REWARD)
        {
            DataManager.TotalStartStrongerCount++;
            StartMatch(true);
        }
    }

    // A match on the running event's map when event play is on (counted as TrySkinPopup counts it), else a classic one.
    private void StartMatch(bool isStartStronger)
    {
        SpecialEvent currentEvent = ClownEvents.Instance.CurrentEvent;

        if (GameManager.Instance.isEventPlayActive && currentEvent.isEnable)
        {
            switch (currentEvent.EventName)
            {
                case "EasterEvent":
                    ScoreManager.PlayEasterXTimes++;
                    break;

                case "HalloweenEvent":
                    ScoreManager.PlayHalloweenXTimes++;
                    break;

                case "WinterEvent":
                    ScoreManager.PlayWinterXTimes++;
                    break;

                default:
                    break;
            }

            GameManager.Instance.EventPlay = true;
            GameManager.Instance.StartGame(GameMode.ClosingBorder, isStartStronger, MapGenerator.Instance.GetMapType(currentEvent.EventName));
        }
        else
        {
            GameManager.Instance.StartGame(GameMode.ClosingBorder, isStartStronger, MapType.Classic);
        }
    }
}
