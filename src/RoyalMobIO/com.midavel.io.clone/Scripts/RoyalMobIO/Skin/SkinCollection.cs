/*
 * Keeps a single SkinCollection instance that gathers the active SkinItem children, unlocks
 * condition skins when player stats reach their limits, tracks the selected skin and counts UTC
 * play days. Awake fills the unlock hint texts and picks the seasonal ones by ClownEvents' current
 * event name. Start initializes the items, and CheckItems, Check4RewardedSkin and the selection
 * handler index the skinItems array that Start fills. Each unlock check reads the skin's condition
 * and limit from SkinStoreManager's store by the item's skinIndex. Winter-season unlocks also
 * raise ScoreManager's season skin count and pass it to the achievement system.
 */
using System;
using DalraVo.Achievement;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkinCollection : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys its GameObject.
    /// </summary>
    private static SkinCollection instance;

    public Transform skinContainer;

    public SkinItem[] skinItems;

    /// <summary>
    /// Unlock hint format strings keyed by condition, with {0} left for the caller to fill. The
    /// seasonal entries are added in Awake.
    /// </summary>
    public Dictionary<SkinCondition,string> conditionLabelTexts = new Dictionary<SkinCondition, string>()
    {
        {SkinCondition.Kill, "Kill {0} players in a single game to unlock!" },
        {SkinCondition.Survive, "Survive for {0} seconds in a single game to unlock!" },
        {SkinCondition.TotalKill, "Get a total of {0} Kills to unlock!" },
        {SkinCondition.ComeBackTomorrow, "Come back tomorrow to unlock!"},
        {SkinCondition.DailyPlay  ,"Play {0} different days to unlock!" },
        {SkinCondition.WatchAd, "Watch {0} ads to unlock!"},
        {SkinCondition.ReviveXTimes  , "Use {0} more extra lives!"},
        {SkinCondition.PlayXTimes , "Play {0} more games!"},
        {SkinCondition.TotalVictory  , "Have {0} more victories"},
        {SkinCondition.FirstVictory , "Have your first victory!"},
        {SkinCondition.VictoryTime , "Have a victory in less than {0} seconds"}
    };

    public List<int> IndexList;
    public static SkinCollection Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        
        // The text depends on the event that is current at Awake: the goal while that event runs,
        // otherwise a note that the skin is available during it. Add throws on an existing key, so
        // these conditions must stay out of the initializer above.
        conditionLabelTexts.Add(SkinCondition.EasterEgg, ClownEvents.Instance.CurrentEvent.EventName.Equals("EasterEvent") ? "Collect {0} easter egg during easter event" : "Available on Easter event");
        conditionLabelTexts.Add(SkinCondition.EasterGoldenEgg, ClownEvents.Instance.CurrentEvent.EventName.Equals("EasterEvent") ? "Collect {0} golden egg during easter event" : "Available on Easter event");
        conditionLabelTexts.Add(SkinCondition.PlayEasterXTimes, ClownEvents.Instance.CurrentEvent.EventName.Equals("EasterEvent") ? "Play {0} times during easter event" : "Available on Easter event");

        conditionLabelTexts.Add(SkinCondition.PlayHalloweenXTimes, ClownEvents.Instance.CurrentEvent.EventName.Equals("HalloweenEvent") ? "Play {0} times during halloween event" : "Available on Halloween event");
        conditionLabelTexts.Add(SkinCondition.HalloweenCandy, ClownEvents.Instance.CurrentEvent.EventName.Equals("HalloweenEvent") ? "Collect {0} candy during halloween event" : "Available on Halloween event");
        conditionLabelTexts.Add(SkinCondition.TotalKillAtHalloween , ClownEvents.Instance.CurrentEvent.EventName.Equals("HalloweenEvent") ? "Get a total of {0} kills during halloween event" : "Available on Halloween event");
        conditionLabelTexts.Add(SkinCondition.TotalZombieKill, ClownEvents.Instance.CurrentEvent.EventName.Equals("HalloweenEvent") ? "Kill {0} zombies during halloween event" : "Available on Halloween event");

        conditionLabelTexts.Add(SkinCondition.PlayWinterXTimes, ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent") ? "Play {0} times during winter event" : "Available on Winter event");
        conditionLabelTexts.Add(SkinCondition.TotalKillAtWinter, ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent") ? "Get a total of {0} kills during winter event" : "Available on Winter event");
        conditionLabelTexts.Add(SkinCondition.TotalYetiCatch, ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent") ? "Catch {0} yeti during winter event" : "Available on Winter event");
        conditionLabelTexts.Add(SkinCondition.TotalVictoryAtWinter, ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent") ? "Have {0} more victories during winter event" : "Available on Winter event");
        conditionLabelTexts.Add(SkinCondition.SeasonSkinCount, ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent") ? "Collect all winter event skins" : "Available on Winter event");

        IndexList = new List<int>();
    }

    void Start()
    {
        // Only active children are collected (includeInactive is false), so items under inactive
        // objects are never checked or selected.
        skinItems = skinContainer.GetComponentsInChildren<SkinItem>(false);

        // Initialize
        foreach (SkinItem item in skinItems)
        {
            item.Initialize();
        }
    }

    void OnEnable()
    {
        // The handler is attached to a static event only while this object is enabled and is
        // removed in OnDisable, so a disabled collection stops reacting to selections.
        SkinItem.OnSkinItemSelected += SkinItem_OnSkinItemSelected;
    }

    void OnDisable()
    {
        SkinItem.OnSkinItemSelected -= SkinItem_OnSkinItemSelected;
    }

    public void CheckItems()
    {
        // Passes each condition its current stat. Seasonal conditions are checked only while their
        // event is the current one, so their items stay locked at other times.
        CheckItem(SkinCondition.Kill, ScoreManager.BestKill);
        CheckItem(SkinCondition.Survive , (int)ScoreManager.LastSurviveTime);
        CheckItem(SkinCondition.TotalKill , ScoreManager.TotalKillCount);
        // ComeBackTomorrow and DailyPlay read the same day counter and differ only in the limits
        // stored for their skins.
        CheckItem(SkinCondition.ComeBackTomorrow, SkinStoreManager.ConsecutiveDailyPlay);
        CheckItem(SkinCondition.DailyPlay , SkinStoreManager.ConsecutiveDailyPlay);
        // BestVictoryTime is truncated to whole seconds. CheckItem compares this condition in the
        // opposite direction from the others.
        CheckItem(SkinCondition.VictoryTime , (int)ScoreManager.BestVictoryTime);
        CheckItem(SkinCondition.FirstVictory, ScoreManager.TotalVictories);
        CheckItem(SkinCondition.TotalVictory ,  ScoreManager.TotalVictories);
        if(ClownEvents.Instance.CurrentEvent.EventName.Equals("EasterEvent"))
        {
            CheckItem(SkinCondition.EasterEgg,ScoreManager.TotalCollectedEggCount );
            CheckItem(SkinCondition.EasterGoldenEgg,ScoreManager.TotalCollectedGoldenEggCount);
            CheckItem(SkinCondition.PlayEasterXTimes,ScoreManager.PlayEasterXTimes);
        }
        if(ClownEvents.Instance.CurrentEvent.EventName.Equals("HalloweenEvent"))
        {
            CheckItem(SkinCondition.HalloweenCandy,ScoreManager.TotalCollectedHalloweenCandyCount);
            CheckItem(SkinCondition.TotalZombieKill,ScoreManager.TotalZombieKillCount);
            CheckItem(SkinCondition.TotalKillAtHalloween,ScoreManager.TotalEventKillCount);
            CheckItem(SkinCondition.PlayHalloweenXTimes,ScoreManager.PlayHalloweenXTimes);
        }
        if(ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent"))
        {
            CheckItem(SkinCondition.PlayWinterXTimes,ScoreManager.PlayWinterXTimes);
            CheckItem(SkinCondition.TotalYetiCatch,ScoreManager.TotalYetiCatch);
            CheckItem(SkinCondition.TotalKillAtWinter, ScoreManager.TotalEventKillCount);
            CheckItem(SkinCondition.TotalVictoryAtWinter,ScoreManager.TotalVictoriesOnSnow);
            CheckItem(SkinCondition.SeasonSkinCount, ScoreManager.TotalSeasonSkinCount);
        }
    }
    /// <summary>
    /// Lets other code run a single condition check with its own value instead of the stats that
    /// CheckItems uses.
    /// </summary>
    public void Check4RewardedSkin(SkinCondition condition, int value)
    {
        CheckItem(condition, value);
    }

    /// <summary>
    /// Opens each unopened Condition-type item whose stored condition matches. Most conditions
    /// unlock when the value reaches the limit: a limit of 10 with a value of 12 opens the item.
    /// VictoryTime unlocks when the time is at or below the limit: a limit of 120 with a value of
    /// 95 opens the item, but a value of 130 does not. Items already marked Opened are skipped.
    /// </summary>
    void CheckItem(SkinCondition condition , int value) // for unlocking a specific skincondition
    {
        for (int i = 0; i < skinItems.Length; i++)
        {
            if (skinItems[i].skinType == SkinType.Condition && !skinItems[i].Opened)
            {
                if (SkinStoreManager.Instance.SkinStore.skins[skinItems[i].skinIndex].skinCondition == condition)
                {
                    if(condition == SkinCondition.VictoryTime)
                    {
                        if (SkinStoreManager.Instance.SkinStore.skins[skinItems[i].skinIndex].limit >= value)
                        {
                            skinItems[i].OpenItem();
                            if (skinItems[i].skinSeason == SkinItem.SkinSeason.WinterEvent)
                            {
                                // Each winter skin opened here raises the season count and
                                // re-checks the winter skin achievement with the new total.
                                ScoreManager.TotalSeasonSkinCount++;
                                AchievementSystem.Instance.CheckAchievement(AchievementType.CollectWinterSkin, ScoreManager.TotalSeasonSkinCount);
                            }
                        }
                    }
                    else
                    {
                        if (SkinStoreManager.Instance.SkinStore.skins[skinItems[i].skinIndex].limit <= value)
                        {
                            skinItems[i].OpenItem();
                            if (skinItems[i].skinSeason == SkinItem.SkinSeason.WinterEvent)
                            {
                                ScoreManager.TotalSeasonSkinCount++;
                                AchievementSystem.Instance.CheckAchievement(AchievementType.CollectWinterSkin, ScoreManager.TotalSeasonSkinCount);
                            }
                        }
                    }
                }
            }
        }
    }

    void SkinItem_OnSkinItemSelected(int skinIndex)
    {
        // Both the old and the new index are used directly as positions in skinItems, so a skin's
        // position there must equal its skin index. The previous selection is deselected before
        // the new index is stored.
        skinItems[SkinStoreManager.Instance.SelectedSkinIndex].DeselectItem();

        SkinStoreManager.Instance.SelectedSkinIndex = skinIndex;
        skinItems[skinIndex].SelectItem();
    }
    
    public void DailyPlayCalculation()
    {
        // On first run the None marker is replaced with the current time, so the comparison below
        // is false and the first day adds nothing.
        if (SkinStoreManager.LastDailyPlayDate == "None")
        {
            // Invariant culture makes the stored string parse back the same way whatever the
            // device locale.
            SkinStoreManager.LastDailyPlayDate = DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        // Compares UTC calendar dates, so the counter rises by one on any later day, however many
        // days have passed. For example, a last play at 23:50 on day 1 and a run at 00:10 on day 2
        // adds one, and a second run on day 2 adds nothing because the date was updated.
        if (DateTime.UtcNow.Date > Convert.ToDateTime(SkinStoreManager.LastDailyPlayDate, System.Globalization.CultureInfo.InvariantCulture).Date)
        {
            SkinStoreManager.ConsecutiveDailyPlay++;
            SkinStoreManager.LastDailyPlayDate = DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
