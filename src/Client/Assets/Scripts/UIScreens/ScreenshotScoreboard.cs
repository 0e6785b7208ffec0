/*
 * Fills the scoreboard used for a result screenshot. Ranks 1–3 show the matching cup and any other
 * rank shows none, then rank, kills and survival time are written as text. Instance is whichever
 * object awoke last.
 */
using TMPro;
using UnityEngine;

public class ScreenshotScoreboard : MonoBehaviour
{
    private static ScreenshotScoreboard _instance;

    public static ScreenshotScoreboard Instance => _instance;

    public GameObject VictoryCup;
    public GameObject SilverCup;
    public GameObject BronzeCup;


    public TextMeshProUGUI LastRank;
    public TextMeshProUGUI LastKill;
    public TextMeshProUGUI SurvivalTime;

    private void Awake()
    {
        _instance = this;
    }

    public void SetScreenshot(int rank, int kill, int surviveTime)
    {
        // Every case sets all three cups, so a cup left on by an earlier call cannot stay visible.
        switch (rank)
        {
            case 1:
                VictoryCup.SetActive(true);
                SilverCup.SetActive(false);
                BronzeCup.SetActive(false);
                break;
            case 2:
                VictoryCup.SetActive(false);
                SilverCup.SetActive(true);
                BronzeCup.SetActive(false);
                break;
            case 3:
                VictoryCup.SetActive(false);
                SilverCup.SetActive(false);
                BronzeCup.SetActive(true);
                break;
            default:
                VictoryCup.SetActive(false);
                SilverCup.SetActive(false);
                BronzeCup.SetActive(false);
                break;
        }

        // For example, rank 7 gives "#7" with no cup. Survival time is the raw integer with no
        // formatting.
        LastRank.text = $"#{rank}";
        LastKill.text = kill.ToString();
        SurvivalTime.text = surviveTime.ToString();
    }
}
