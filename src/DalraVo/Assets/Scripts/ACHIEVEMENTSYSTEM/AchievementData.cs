using UnityEngine;

namespace DalraVo.Achievement
{
    // Each achievement is a single asset; its unlock and reward states are kept in PlayerPrefs.
    [CreateAssetMenu(fileName = "AchievementData", menuName = "AchievementSystem/AchievementData")]
    public class AchievementData : ScriptableObject
    {
        [SerializeField] private string displayName;        // Name of the achievement
        [SerializeField] private string id;       // Each achievement has unique ID. The save keys are built from this ID.
        [SerializeField] private AchievementType type;      // The type of the achievement.
        [SerializeField] private string description;        // Brief detail of the achievement.
        [SerializeField] private int targetPoint;   // If the target point is reached, achievement is considered to be unlocked.
        [SerializeField] private Sprite visual;     // Icon associated to the achievement.
        [SerializeField] private int reward;        // The reward value given when the reward of the achievement is claimed.

        [SerializeField] private int level;
        [SerializeField] private string season;
        
        [SerializeField] private bool largerIsBetter = true;

        private string unlockSaveTag;
        private string collectSaveTag;


        public string DisplayName
        {
            get { return displayName; }
        }
        public string Id
        {
            get { return id; }
        }
        public AchievementType Type
        {
            get { return type; }
        }
        public bool LargerIsBetter
        {
            get { return largerIsBetter; }
        }
        public string Description
        {
            get { return description; }
        }
        public int TargetPoint
        {
            get { return targetPoint; }
        }
        public Sprite Visual
        {
            get { return visual; }
        }
        public int Reward
        {
            get { return reward; }
        }
        public int Level
        {
            get { return level; }
        }
        public string Season
        {
            get { return season; }
        }
     
        // Builds the save keys of this achievement. Must be called before the status is read.
        public virtual void Init()
        {
            // Save keys come from the id. Changing an id loses its saved progress, and two assets
            // with the same id share one unlock and reward state.
            unlockSaveTag = string.Format("Achievement_Unlock_{0}", id);
            collectSaveTag = string.Format("Achievement_Collect_{0}", id);
        }
        // If achievement associated to this class is unlocked, the value is 1 and if its locked or its not unlocked, achievment does not exist the value is 0.
        public AchievementStatus GetAchievementStatus()
        {// The value is saved as 1 or 0 if the achievement status is unlocked or locked respectively.
            // A key that was never written reads as 0, which is cast straight to the enum. Init
            // must have run first, or the key is unset.
            return (AchievementStatus)PlayerPrefs.GetInt(unlockSaveTag);
        }
        // The "point" variable here can be different for different achievements. If the conditions of the achievements are fulfilled, its unlocked.
        public AchievementStatus CheckPoint(int point)
        {
            // Any saved status other than Locked is reported as Unlocked without checking the
            // point.
            if (GetAchievementStatus() == AchievementStatus.Locked)    //Its done so that the below condition is not checked again if the achievement is already unlocked.
            {
                // Larger-is-better unlocks on reaching the target: with target 100, a point of 100
                // unlocks. Smaller-is-better needs strictly less: with target 60, a point of 60
                // stays locked and 59 unlocks.
                if (LargerIsBetter && targetPoint <= point)
                {
                    PlayerPrefs.SetInt(unlockSaveTag, 1);   //Achievement considered unlocked.
                    return AchievementStatus.Unlocked;
                }
                else if(!LargerIsBetter && targetPoint > point)
                {
                    PlayerPrefs.SetInt(unlockSaveTag, 1);   //Achievement considered unlocked.
                    return AchievementStatus.Unlocked;
                }
                return AchievementStatus.Locked;
            }
            return AchievementStatus.Unlocked;
        }

        // Based upon the value player pref, its determined if the reward has been collected or not.
        public bool IsRewardCollected()
        {
            // The explicit default of 0 means "never collected".
            return PlayerPrefs.GetInt(collectSaveTag, 0) == 1;
        }
        // If player has unlocked his achievement and he has not collected his reward.
        public bool CanCollectReward()
        {
            return GetAchievementStatus() == AchievementStatus.Unlocked && !IsRewardCollected();
        }

        /// <summary>
        /// This does not check the unlock status; it only stops a second collection. It returns
        /// true only on the call that writes the flag, so callers should check CanCollectReward
        /// first.
        /// </summary>
        public bool CollectReward()
        {
            if (!IsRewardCollected())
            {
                PlayerPrefs.SetInt(collectSaveTag, 1);
                return true;
            }
            return false;
        }
    }
}
