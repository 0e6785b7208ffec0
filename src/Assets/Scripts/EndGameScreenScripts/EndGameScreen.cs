/*
 * Result screen shown after a match. Rank 1 gets the victory board and animation. Other ranks get
 * the defeat board with a second, third or generic icon. Both boards are filled from
 * ScoreManager's last kill count and survive time. Tapping the background finishes the game only
 * for non-winners, while the close button always does.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EndGameScreen : UIScreen
{
    public Button Container;
    public GameObject VictoryBoard;
    public GameObject DefeatBoard;
    public GameObject VictoryIcon;
    public Animator VictoryAnim;
    public GameObject SecondIcon;
    public GameObject ThirdIcon;
    public GameObject DefeatIcon;
    public Button Close;

    public GameObject VictoryStarCount;

    [Space(10)]
    [Header("Victory Panel")]
    public TextMeshProUGUI VictoryLastKill;
    public TextMeshProUGUI LastVictoryTime;

    [Space(10)]
    [Header("Defeat Panel")]
    public TextMeshProUGUI DefeatRank;
    public TextMeshProUGUI DefeatLastKill;
    public TextMeshProUGUI DefeatSurviveTime;

    void Awake()
    {
        Container.onClick.AddListener(() =>
        {
            // A winner's background tap does nothing, so winners leave only through Close.
            if(ScoreManager.LastRank != 1)
                GameManager.Instance.FinishGame();
        });

        Close.onClick.AddListener(() =>
        {
            GameManager.Instance.FinishGame();
        });
    }

    protected override void ShowScreen()
    {
        base.ShowScreen();

        if (ScoreManager.LastRank == 1)
        {
            VictoryBoard.SetActive(true);
            VictoryIcon.SetActive(true);
            VictoryStarCount.SetActive(true);
            VictoryAnim.gameObject.SetActive(true);
            // Restarts the "Show" state from its beginning each time the screen opens.
            VictoryAnim.Play("Show", -1, 0);
            VictoryLastKill.text = ScoreManager.LastKill.ToString();
            LastVictoryTime.text = ScoreManager.LastSurviveTime.ToString();

            DefeatBoard.SetActive(false);
            DefeatIcon.SetActive(false);
            SecondIcon.SetActive(false);
            ThirdIcon.SetActive(false);
        }
        else
        {

            VictoryBoard.SetActive(false);
            VictoryIcon.SetActive(false);
            VictoryStarCount.SetActive(false);

            // Rank is prefixed with "#"; for example, 5 shows "#5".
            DefeatRank.text = string.Format("#{0}", ScoreManager.LastRank);
            DefeatLastKill.text = ScoreManager.LastKill.ToString();
            DefeatSurviveTime.text = ScoreManager.LastSurviveTime.ToString();

            DefeatBoard.SetActive(true);
            if (ScoreManager.LastRank == 2)
            {
                DefeatIcon.SetActive(false);
                SecondIcon.SetActive(true);
                ThirdIcon.SetActive(false);
            }
            else if (ScoreManager.LastRank == 3)
            {
                DefeatIcon.SetActive(false);
                SecondIcon.SetActive(false);
                ThirdIcon.SetActive(true);
            }
            else
            {
                // Any rank other than 1, 2 or 3 gets the generic defeat icon.
                DefeatIcon.SetActive(true);
                SecondIcon.SetActive(false);
                ThirdIcon.SetActive(false);
            }
        }
    }

    protected override void HideScreen()
    {
        base.HideScreen();
        // Only a win turned on the victory animation object, so only then is it turned off and the
        // confetti reset.
        if (ScoreManager.LastRank == 1)
        {
            GameManager.Instance.ResetConfetti();
            VictoryAnim.gameObject.SetActive(false);
        }
    }
}
