/*
 * Displays one achievement row and lets the player collect its reward. Show fills the row from an
 * AchievementData, taking the progress value from a ScoreManager or currency counter chosen by
 * achievement type. The collect button asks AchievementSystem to collect the reward. On success it
 * has the achievement screen fly stars from this row's star icon, then either shows the next
 * achievement of the same type with a level-change animation or hides the row. SetCollectStatus,
 * called from Show, enables the button and star only when the reward can be collected. Refresh
 * re-runs Show on the stored data.
 */
using DalraVo.Achievement;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementItem : MonoBehaviour {
    public Image AchievementImage;
    public TextMeshProUGUI LevelText;
    public TextMeshProUGUI DescriptionText;
    public TextMeshProUGUI RewardText;
    public Slider ProgressBar;
    public TextMeshProUGUI RatioText;
    public Image StarImage;
    public Button CollectButton;
    public TextMeshProUGUI CollectButtonText;

    /// <summary>
    /// Taken from LevelText in Awake, so LevelText must carry an Animator or the level-change
    /// animation cannot play.
    /// </summary>
    Animator LevelTextAnimator;
    AchievementType achievementType;
    /// <summary>
    /// The data last passed to Show. It stays null until the first Show, which is why Refresh
    /// checks it.
    /// </summary>
    AchievementData data;

    const bool PROGRESS_ENABLED = true;
    /// <summary>
    /// Set while NewAchievementAnimation runs, so a second collect during the animation does not
    /// restart it. Cleared by the coroutine's end or by ResetAnim.
    /// </summary>
    bool isAnimationPlaying;
    /// <summary>
    /// Shared colour whose alpha SetCollectStatus changes before assigning it to the button text.
    /// Color is a struct, so the assignment copies the value.
    /// </summary>
    Color white = Color.white;
    /// <summary>
    /// A single WaitForEndOfFrame reused on every run of the coroutine.
    /// </summary>
    WaitForEndOfFrame wfef = new WaitForEndOfFrame();

    #region Properties
    public AchievementType AchievementType { get { return achievementType; } }
    #endregion

    #region Unity Functions
    private void Awake()
    {
        LevelTextAnimator = LevelText.GetComponent<Animator>();
        CollectButton.onClick.AddListener(Handle_CollectButtonClick);
    }

    void OnDisable()
    {
        ResetAnim();
    }
    #endregion

    #region HandleFunctions
    void Handle_CollectButtonClick()
    {
        // Nothing changes on the row unless CollectAchievement returns true; a false result leaves
        // it as it was.
        bool isCollected = AchievementSystem.Instance.CollectAchievement(achievementType,data.Id);

        if (isCollected == true) // Başarıyla Collect edildi.
        {
            // Uses the reward of the achievement just collected, before Show replaces data with
            // the next one.
            UIScreenController.Instance.achievementScreen.PlayCollectedStarAnim(StarImage.rectTransform.position, data.Reward);

            // A null result means this type has no further achievement, so the row is hidden. Its
            // OnDisable then resets the level text.
            AchievementData achievementData = AchievementSystem.Instance.GetNextAchievementDataForType(achievementType);

            if (achievementData != null)
            {
                Show(achievementData, true);
            }
            else
            {
                gameObject.SetActive(false);
            }

        }
    }
    #endregion

    #region Functions
    public void Show(AchievementData data, bool isCollected = false)
    {

        // Stays 0 for any achievement type not matched below.
        float fillAmount = 0;

        this.data = data;
        achievementType = data.Type;
        AchievementImage.sprite = data.Visual;
        DescriptionText.text = data.Description;
        ProgressBar.maxValue = data.TargetPoint;
        ProgressBar.value = fillAmount;
        // Level is shown one higher than stored, so stored level 0 displays as "1".
        LevelText.text = (data.Level + 1).ToString();

        // New Achievement panel açılıyor ve kazanılan achievement var ise Level yazısı yeni level'e animasyon ile güncelleniyor.
        if (isCollected == true && this.isAnimationPlaying == false)
            StartCoroutine(NewAchievementAnimation());

        // Must run after this.data is set, because SetCollectStatus reads it.
        SetCollectStatus();

        // Finished and claimed: the bar is full, ratio and reward text are blank, and the star is
        // shown. This overrides SetCollectStatus, which hides the star when nothing is
        // collectable.
        if (data.GetAchievementStatus() == AchievementStatus.Unlocked && data.IsRewardCollected() == true)
        {
            ProgressBar.value = ProgressBar.maxValue;
            RatioText.text = string.Empty;
            RewardText.text = string.Empty;
            StarImage.enabled = true;
        }
        else
        {
            bool showRatioText = true;

            // Toplam oynanma süresi dakika cinsinden hesaplanıyor.
            if (achievementType == AchievementType.TotalPlayTime)
            {
                // Truncated to whole units of 60; for example, 150 gives 2.
                fillAmount = (int)(ScoreManager.TotalPlayTime / 60);
            }
            else if (achievementType == AchievementType.BestKillCount)
            {
                // Best-kill and best-victory-time rows show no ratio. Their bar is only full or
                // empty, depending on CanCollectReward.
                showRatioText = false;
            }
            else if (achievementType == AchievementType.BestVictoryTime)
            {
                showRatioText = false;
            }
            else if (achievementType == AchievementType.SecondPlace)
            {
                fillAmount = ScoreManager.SecondPlaceCount;
            }
            else if (achievementType == AchievementType.ThirdPlace)
            {
                fillAmount = ScoreManager.ThirdPlaceCount;
            }
            else if (achievementType == AchievementType.TotalStarCount)
            {
                fillAmount = DalraVo.Currency.CurrencyManager.Instance.StarCurrency.TotalAmount;
            }
            else if (achievementType == AchievementType.TotalVictories)
            {
                fillAmount = ScoreManager.TotalVictories;
            }
            else if (achievementType == AchievementType.TotalKillCount)
            {
                fillAmount = ScoreManager.TotalKillCount;
            }
            else if (achievementType == AchievementType.PlayEasterEvent)
            {
                fillAmount = ScoreManager.PlayEasterXTimes;
            }
            else if (achievementType == AchievementType.TotalEasterEgg)
            {
                fillAmount = ScoreManager.TotalCollectedEggCount;
            }
            else if (achievementType == AchievementType.TotalGoldenEgg)
            {
                fillAmount = ScoreManager.TotalCollectedGoldenEggCount;
            }
            else if (achievementType == AchievementType.TotalCandyCount)
            {
                fillAmount = ScoreManager.TotalCollectedHalloweenCandyCount;
            }
            else if (achievementType == AchievementType.TotalZombieKillCount)
            {
                fillAmount = ScoreManager.TotalZombieKillCount;
            }
            else if (achievementType == AchievementType.TotalYetiCatch)
            {
                fillAmount = ScoreManager.TotalYetiCatch;
            }
            else if (achievementType == AchievementType.TotalVictoriesOnSnow)
            {
                fillAmount = ScoreManager.TotalVictoriesOnSnow;
            }
            else if (achievementType == AchievementType.CollectWinterSkin)
            {
                fillAmount = ScoreManager.TotalSeasonSkinCount;
            }

            // Pluralised by reward: 1 gives "1 star", while 3 or 0 give "3 stars" or "0 stars".
            RewardText.text = string.Format("{0} star{1}", data.Reward, data.Reward == 1 ? string.Empty : "s");

            if (showRatioText == true)
            {
                ProgressBar.value = fillAmount;
                // Built from the Slider's value, which Unity clamps to maxValue. A count of 12
                // against a target of 10 therefore reads "10/10".
                RatioText.text = string.Format("{0}/{1}", ProgressBar.value, ProgressBar.maxValue);
            }
            else
            {
                if (data.CanCollectReward() == true)
                {
                    ProgressBar.value = ProgressBar.maxValue;
                }
                else
                {
                    ProgressBar.value = 0;
                }
                RatioText.text = string.Empty;
            }
        }
    }
    /// <summary>
    /// Enables the collect button and star only when the current data's reward can be collected.
    /// Otherwise it also dims the button text.
    /// </summary>
    void SetCollectStatus()
    {
        if (data.CanCollectReward() == true)
        {
            CollectButton.interactable = true;
            // Text is full opacity when collectable and 0.75 alpha when not.
            white.a = 1f;
            StarImage.enabled = true;
        }
        else
        {
            CollectButton.interactable = false;
            white.a = 0.75f;
            StarImage.enabled = false;
        }
        CollectButtonText.color = white;
    }

    /// <summary>
    /// Does nothing before the first Show. After that it re-reads the live counters with
    /// isCollected false, so no level animation plays.
    /// </summary>
    public void Refresh()
    {
        if (data != null)
        {
            Show(data);
        }
    }

    // Yeni Achievment kazanıldığında animasyonun gösterilmesi.
    IEnumerator NewAchievementAnimation()
    {
        isAnimationPlaying = true;

        // Restarts the "LevelChangeAnim" state from its beginning.
        LevelTextAnimator.Play("LevelChangeAnim", -1, 0);
        // Waits one frame so the animator has entered the new state before its length is read on
        // the next line.
        yield return wfef;
        yield return new WaitForSeconds(LevelTextAnimator.GetCurrentAnimatorStateInfo(0).length);
        isAnimationPlaying = false;
    }

    void ResetAnim()
    {
       // Restores a fixed size and colour and clears the flag. Disabling a GameObject stops its
       // coroutines, so without this the flag could stay true and block later animations.
       LevelText.fontSize = 36;
       LevelText.color = new Color(27f/255f, 40f/255f, 48f/255f,1);
        isAnimationPlaying = false;
    }
    #endregion
}
