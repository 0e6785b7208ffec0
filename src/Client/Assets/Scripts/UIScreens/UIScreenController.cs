/*
 * Singleton that keeps one screen object active at a time. ChangeCanvas hides the open object,
 * shows the new one and moves the current type into previous. Each Open method passes its own
 * screen. OpenMenuScreen first refreshes the skin collection, then redirects to the screenshot
 * screen after a screenshot or to the congrats screen when new skins are listed. At start, players
 * with recorded play time go to the menu and others go to the first screen.
 */
using UnityEngine;

public class UIScreenController : MonoBehaviour
{
    private static UIScreenController instance;

    private UIScreenType previousScreenType;
    private UIScreenType currentScreenType;
    private GameObject openedScreen;

    public FirstScreen firstScreen;
    public MenuScreen menuScreen;
    public LoadingScreen loadingScreen;
    public GameScreen gameScreen;
    public EndGameScreen resultScreen;
    public ShareScreenshotScreen screenshotScreen;
    public TutorialScreen tutorialScreen;
    public SkinScreen skinsScreen;
    public CongratsScreen congratsScreen;
    public AchievementScreen achievementScreen;
    public GameObject connectionLostScreen;

    public static UIScreenController Instance => instance;

    public UIScreenType PreviousScreenType => previousScreenType;

    public UIScreenType CurrentScreenType => currentScreenType;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // Only a distinct second instance is destroyed, so a repeated Awake on the same object
            // is harmless.
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        if (ScoreManager.TotalPlayTime > 0)
        {
            OpenMenuScreen();
        }
        else
        {
            OpenFirstScreen();
        }
    }

    public void ChangeCanvas(UIScreenType type, GameObject screenObject)
    {
        // Previous must be saved before current is overwritten.
        previousScreenType = currentScreenType;
        currentScreenType = type;

        if (openedScreen != null)
        {
            // SetActive triggers the screen's OnDisable and OnEnable, which run HideScreen and
            // ShowScreen. Passing the already open object hides it and then shows it again.
            openedScreen.SetActive(false);
        }

        if (screenObject != null)
        {
            screenObject.SetActive(true);
        }

        // A null object leaves no screen tracked, so the next change deactivates nothing.
        openedScreen = screenObject;
    }

    public void OpenMenuScreen()
    {
        // CheckItems must run before IndexList is read below; a taken screenshot wins over new
        // skins.
        SkinCollection.Instance.CheckItems();

        if (GameManager.Instance.screenshotTaken == true)
        {
            OpenScreenshotScreen();
        }
        else if (SkinCollection.Instance.IndexList.Count > 0)
        {
            OpenCongratsScreen();
        }
        else
        {
            ChangeCanvas(UIScreenType.Menu, menuScreen.gameObject);
        }
    }

    public void OpenFirstScreen()
    {
        ChangeCanvas(UIScreenType.First, firstScreen.gameObject);
    }

    public void OpenGameScreen()
    {
        ChangeCanvas(UIScreenType.Game, gameScreen.gameObject);
    }

    public void OpenLoadingScreen()
    {
        ChangeCanvas(UIScreenType.Loading, loadingScreen.gameObject);
    }

    public void OpenResultScreen()
    {
        ChangeCanvas(UIScreenType.Result, resultScreen.gameObject);
    }

    public void OpenScreenshotScreen()
    {
        ChangeCanvas(UIScreenType.Screenshot, screenshotScreen.gameObject);
    }

    public void OpenTutorialScreen()
    {
        ChangeCanvas(UIScreenType.Tutorial, tutorialScreen.gameObject);
    }

    public void OpenSkinsScreen()
    {
        ChangeCanvas(UIScreenType.Skins, skinsScreen.gameObject);
    }

    public void OpenCongratsScreen()
    {
        ChangeCanvas(UIScreenType.Congrats, congratsScreen.gameObject);
    }

    public void OpenAchievementScreen()
    {
        ChangeCanvas(UIScreenType.Achievement, achievementScreen.gameObject);
    }
}
