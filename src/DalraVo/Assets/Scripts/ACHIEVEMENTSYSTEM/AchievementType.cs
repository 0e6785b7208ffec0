/*
 * Kinds of achievement, numbered from TotalPlayTime as 0 to CollectWinterSkin as 15; a value added
 * anywhere but the end renumbers every value after it.
 */
namespace DalraVo.Achievement
{
    public enum AchievementType
    {
        TotalPlayTime,
        TotalVictories,
        TotalKillCount,
        BestKillCount,
        BestVictoryTime,
        SecondPlace,
        ThirdPlace,
        TotalStarCount,
        PlayEasterEvent,
        TotalEasterEgg,
        TotalGoldenEgg,
        TotalCandyCount,
        TotalZombieKillCount,
        TotalYetiCatch,
        TotalVictoriesOnSnow,
        CollectWinterSkin
    }
}
