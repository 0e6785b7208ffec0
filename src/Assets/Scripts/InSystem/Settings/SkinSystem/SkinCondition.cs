// Every value has a label in SkinCollection.conditionLabelTexts.
public enum SkinCondition
{
    /// <summary>
    /// Values number from 0 in this order (Kill 0, SeasonSkinCount 22), so inserting one shifts
    /// every later value.
    /// </summary>
    Kill,
    Survive,
    TotalKill,
    ComeBackTomorrow,
    DailyPlay,
    WatchAd,
    ReviveXTimes,
    PlayXTimes,
    TotalVictory,
    FirstVictory,
    VictoryTime,
    EasterEgg,
    EasterGoldenEgg,
    /// <summary>
    /// MenuScreen.StartMatch raises ScoreManager.PlayEasterXTimes when an Easter event match
    /// starts.
    /// </summary>
    PlayEasterXTimes,
    PlayHalloweenXTimes,
    HalloweenCandy,
    TotalKillAtHalloween,
    TotalZombieKill,
    PlayWinterXTimes,
    TotalKillAtWinter,
    TotalYetiCatch,
    TotalVictoryAtWinter,
    SeasonSkinCount
}
