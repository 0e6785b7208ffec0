/*
 * Start screen whose play button sets TutorialScreen.from to 1 and opens the tutorial screen;
 * Start also clears the game manager's event-play flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstScreen : MonoBehaviour
{
    public Button playButton;
    public RectTransform ScreenContainer;

    void Start()
    {
        playButton.onClick.AddListener(StartGame);
        GameManager.Instance.isEventPlayActive = false;
    }

    public static void StartGame()
    {
        TutorialScreen.from = 1;
        UIScreenController.Instance.OpenTutorialScreen();
    }
}
