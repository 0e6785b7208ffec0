/*
 * Holds the achievement rows found under a container and fills them, by index, with the data from
 * AchievementSystem. Initialize must run before ShowPanel or any star-currency event, since both
 * use the cached array. While enabled, the panel listens for star currency changes and refreshes
 * visible TotalStarCount rows so their progress tracks the new total.
 */
using DalraVo.Achievement;
using DalraVo.Currency;
using UnityEngine;

public class AchievementPanel : MonoBehaviour {
    public Transform achievementItemContainer;
    private AchievementItem[] achievementItems;

    void OnEnable()
    {
        CurrencyManager.OnStarCurrencyChanged += Handle_CurrencyChanges;
    }

    void OnDisable()
    {
        CurrencyManager.OnStarCurrencyChanged -= Handle_CurrencyChanges;
    }

    public void Initialize()
    {
        // Passing true includes inactive rows, so rows hidden earlier are still found and can be
        // re-shown.
        achievementItems = achievementItemContainer.GetComponentsInChildren<AchievementItem>(true);
    }

    void Handle_CurrencyChanges(int count)
    {
        // Only active rows whose type is TotalStarCount are refreshed; hidden rows are skipped.
        foreach (var item in achievementItems)
        {
            if (item.gameObject.activeSelf == true)
            {
                if (item.AchievementType == AchievementType.TotalStarCount)
                {
                    item.Refresh();
                }
            }
            else
            {
                // A collected item is hidden: the others go on
                continue;
            }
        }
    }

    public void ShowPanel()
    {
        var achievementDatas = AchievementSystem.Instance.GetAchievementDataForUI();

        // Row i shows data i. Rows beyond the data count are hidden, and data beyond the row count
        // is not shown.
        for (int i = 0; i < achievementItems.Length; i++)
        {
            if (achievementDatas.Length > i)
            {
                achievementItems[i].gameObject.SetActive(true);
                achievementItems[i].Show(achievementDatas[i]);
            }
            else
            {
                achievementItems[i].gameObject.SetActive(false);
            }
        }
    }
}
