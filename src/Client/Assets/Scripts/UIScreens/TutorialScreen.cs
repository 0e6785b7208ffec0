/*
 * Tutorial screen that pages through the children of the mobile page container one at a time.
 * Showing it marks the tutorial as seen in PlayerPrefs. The static from value sets the action
 * button's label and decides whether the button returns to the menu or starts a classic
 * closing-border match.
 */
using DalraVo.TransportLayer;
using UnityEngine;

public class TutorialScreen : UIScreen
{
    public static bool TutorialShowed
    {
        get
        {
            // Any positive stored value counts as shown.
            return PlayerPrefs.GetInt(nameof(TutorialShowed), 0) > 0;
        }
        private set
        {
            PlayerPrefs.SetInt(nameof(TutorialShowed), value ? 1 : 0);
        }
    }
    GameObject[] pages;
    int currentPageIndex;

    public Transform webglPageContainer;
    public TMPro.TextMeshProUGUI actionWebGLButtonText;

    public Transform mobilePageContainer;
    public TMPro.TextMeshProUGUI actionMobileButtonText;

    /// <summary>
    /// 0 means the tutorial was opened from the menu and any other value means from the game; it is
    /// set from outside before the screen opens.
    /// </summary>
    public static int from = 0;

    private void Awake()
    {
        Transform pageContainer;

        pageContainer = mobilePageContainer;
        mobilePageContainer.gameObject.SetActive(true);

        pages = new GameObject[pageContainer.childCount];
        int i = 0;
        // Pages are collected in hierarchy order, which sets the paging order.
        foreach (Transform page in pageContainer)
        {
            pages[i] = page.gameObject;
            i++;
        }

        OpenPage(0);
    }

    public void OpenNextPage()
    {
        OpenPage(currentPageIndex + 1);
    }

    public void OpenPrevPage()
    {
        OpenPage(currentPageIndex - 1);
    }

    /// <summary>
    /// Hides the current page before showing the new one. The index must stay within pages, because
    /// the next and previous handlers pass neighbour indices unchanged.
    /// </summary>
    private void OpenPage(int index)
    {
        pages[currentPageIndex].SetActive(false);
        pages[index].SetActive(true);

        currentPageIndex = index;
    }

    protected override void ShowScreen()
    {
        // Runs from OnEnable after Awake has filled pages, so every showing restarts at page 0.
        OpenPage(0);

        if (from == 0)
        {
            // back to menu
            actionMobileButtonText.text = "Close";
        }
        else
        {
            // back to game
            actionMobileButtonText.text = "Play";
        }

        if (!TutorialShowed)
        {
            TutorialShowed = true;
        }
    }

    public void Handle_ActionButton()
    {
        if (from == 0)
        {
            UIScreenController.Instance.OpenMenuScreen();
        }
        else
        {
            GameManager.Instance.StartGame(GameMode.ClosingBorder, false, MapType.Classic);
        }
    }

}
