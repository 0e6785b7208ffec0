namespace DalraVo.Achievement
{
    // Saved as 0 / 1 in PlayerPrefs and cast back (AchievementData.GetAchievementStatus).
    public enum AchievementStatus
    {
        Locked = 0,
        Unlocked = 1
    }
}
