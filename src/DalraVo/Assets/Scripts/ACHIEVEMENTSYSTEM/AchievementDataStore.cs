using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.Achievement
{
    // Holds all achievement definitions and the icons used for each achievement type.
    [CreateAssetMenu(fileName = "AchievementDataStore", menuName = "AchievementSystem/AchievementDataStore")]
    public class AchievementDataStore : ScriptableObject
    {
        public List<AchievementData> Achievements;       // Add achievements to List here.

        [SerializeField] public AchievementTypeVisual[] AchievementVisuals;    // Icon for each achievement type.

        [System.Serializable]
        public struct AchievementTypeVisual
        {
            public AchievementType type;
            public Sprite visual;
        }

        /// <summary>
        /// This must run before any achievement status is read or checked, since the save keys are
        /// only built in AchievementData.Init. A null entry in Achievements throws here.
        /// </summary>
        public void Init()
        {
            //This one method simply calls Init() method from class AchievementData.

            foreach (var achievement in Achievements)
            {
                achievement.Init();
            }
        }
    }
}
