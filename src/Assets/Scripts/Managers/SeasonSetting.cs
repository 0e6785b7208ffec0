using System;
using System.Collections.Generic;

namespace DalraVo.RemoteSettings
{
    // The remote game config (GeneralGameConfig.gameConfig), read with JsonUtility.
    [Serializable]
    public class GameConfig
    {
        public ClownSeasonSettings clownSeasonSettings = new ClownSeasonSettings();
    }

    [Serializable]
    public class ClownSeasonSettings
    {
        public List<SeasonSetting> seasons = new List<SeasonSetting>();
    }

    // A struct: ClownEvents takes SingleOrDefault and reads a missing season as seasonName == null.
    [Serializable]
    public struct SeasonSetting
    {
        public string seasonName;
        public bool isEventActive;
    }
}
