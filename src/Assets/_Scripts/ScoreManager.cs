/*
 * Static accessors for persisted player statistics. Each one reads and writes PlayerPrefs under a
 * key equal to its own name, and an unset key returns the default shown. Nothing here compares or
 * accumulates values: an increment such as TotalKillCount++ is one read followed by one write.
 * Keeping a best value is up to the caller.
 */
using UnityEngine;

public class ScoreManager
{
    //Player Pref Keys
    
    public static int LastKill
    {
        // Setters write to PlayerPrefs immediately. This class does not call Save, so data reaches
        // disk on Unity's own save, such as on quit.
        get => PlayerPrefs.GetInt("LastKill", 0);
        set => PlayerPrefs.SetInt("LastKill", value);
    }

    public static int BestKill
    {
        get => PlayerPrefs.GetInt("BestKill", 0);
        set => PlayerPrefs.SetInt("BestKill", value);
    }

    public static int TotalKillCount
    {
        get => PlayerPrefs.GetInt("TotalKillCount", 0);
        set => PlayerPrefs.SetInt("TotalKillCount", value);
    }

    public static int LastRank
    {
        get => PlayerPrefs.GetInt("LastRank", 0);
        set => PlayerPrefs.SetInt("LastRank", value);
    }
    public static int BestRank
    {
        // Unset reads int.MaxValue, so any stored rank compares lower than an unset best.
        get => PlayerPrefs.GetInt("BestRank", int.MaxValue);
        set => PlayerPrefs.SetInt("BestRank", value);
    }
    public static int SecondPlaceCount
    {
        get => PlayerPrefs.GetInt("SecondPlaceCount", 0);
        set => PlayerPrefs.SetInt("SecondPlaceCount", value);
    }
    public static int ThirdPlaceCount
    {
        get => PlayerPrefs.GetInt("ThirdPlaceCount", 0);
        set => PlayerPrefs.SetInt("ThirdPlaceCount", value);
    }
    public static int TotalVictories
    {
        get => PlayerPrefs.GetInt("TotalVictories", 0);
        set => PlayerPrefs.SetInt("TotalVictories", value);
    }
    
    /// <summary>
    /// Stored as a PlayerPrefs float, which is single precision.
    /// </summary>
    public static float LastSurviveTime
    {
        get => PlayerPrefs.GetFloat("LastSurviveTime", 0);
        set => PlayerPrefs.SetFloat("LastSurviveTime", value);
    }

    public static float BestVictoryTime
    {
        // Unset reads 987654, not 0, so a check for no recorded time must compare against that
        // value.
        get => PlayerPrefs.GetFloat("BestVictoryTime", 987654);
        set => PlayerPrefs.SetFloat("BestVictoryTime", value);
    }

    public static float TotalPlayTime
    {
        get => PlayerPrefs.GetFloat("TotalPlayTime", 0);
        set => PlayerPrefs.SetFloat("TotalPlayTime", value);
    }
    public static int LastPowerUpCount
    {
        get => PlayerPrefs.GetInt("LastPowerUpCount", 0);
        set => PlayerPrefs.SetInt("LastPowerUpCount", value);
    }
     public static int BestPowerUpCount
    {
        get => PlayerPrefs.GetInt("BestPowerUpCount", 0);
        set => PlayerPrefs.SetInt("BestPowerUpCount", value);
    }

  public static int TotalPowerUpCount
    {
        get => PlayerPrefs.GetInt("TotalPowerUpCount", 0);
        set => PlayerPrefs.SetInt("TotalPowerUpCount", value);
    }

    public static int TotalCollectedEggCount
    {
        get => PlayerPrefs.GetInt("TotalCollectedEggCount", 0);
        set => PlayerPrefs.SetInt("TotalCollectedEggCount", value);
    }
    
    public static int TotalCollectedGoldenEggCount
    {
        get => PlayerPrefs.GetInt("TotalCollectedGoldenEggCount", 0);
        set => PlayerPrefs.SetInt("TotalCollectedGoldenEggCount", value);
    }
    
    public static int PlayEasterXTimes
    {
        get => PlayerPrefs.GetInt("PlayEasterXTimes", 0);
        set => PlayerPrefs.SetInt("PlayEasterXTimes", value);
    }

    public static int PlayHalloweenXTimes
    {
        get => PlayerPrefs.GetInt("PlayHalloweenXTimes", 0);
        set => PlayerPrefs.SetInt("PlayHalloweenXTimes", value);
    }

    public static int TotalCollectedHalloweenCandyCount
    {
        get => PlayerPrefs.GetInt("TotalCollectedHalloweenCandyCount", 0);
        set => PlayerPrefs.SetInt("TotalCollectedHalloweenCandyCount", value);
    }

    public static int TotalZombieKillCount
    {
        get => PlayerPrefs.GetInt("TotalZombieKillCount", 0);
        set => PlayerPrefs.SetInt("TotalZombieKillCount", value);
    }
    
    /// <summary>
    /// The key includes the current event name, so each event keeps its own counter. For example,
    /// an event named Halloween uses "TotalHalloweenKillCount". Access requires
    /// ClownEvents.Instance and its CurrentEvent to be set.
    /// </summary>
    public static int TotalEventKillCount
    {
        get => PlayerPrefs.GetInt($"Total{ClownEvents.Instance.CurrentEvent.EventName}KillCount", 0);
        set => PlayerPrefs.SetInt($"Total{ClownEvents.Instance.CurrentEvent.EventName}KillCount", value);
    }

    /// <summary>
    /// Same per-event scheme as TotalEventKillCount, with a key of the form
    /// Total{EventName}SkinCount.
    /// </summary>
    public static int TotalSeasonSkinCount
    {
        get => PlayerPrefs.GetInt($"Total{ClownEvents.Instance.CurrentEvent.EventName}SkinCount", 0);
        set => PlayerPrefs.SetInt($"Total{ClownEvents.Instance.CurrentEvent.EventName}SkinCount", value);
    }

    public static int PlayWinterXTimes
    {
        get => PlayerPrefs.GetInt("PlayWinterXTimes", 0);
        set => PlayerPrefs.SetInt("PlayWinterXTimes", value);
    }

    public static int TotalYetiCatch
    {
        get => PlayerPrefs.GetInt("TotalYetiCatch", 0);
        set => PlayerPrefs.SetInt("TotalYetiCatch", value);
    }
    
    public static int TotalVictoriesOnSnow
    {
        get => PlayerPrefs.GetInt("TotalVictoriesOnSnow", 0);
        set => PlayerPrefs.SetInt("TotalVictoriesOnSnow", value);
    }
}
