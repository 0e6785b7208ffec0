using System;

namespace DalraVo.Ranking
{
    // A set of badges (Bronze, Silver, Gold ...); name is what SubRank.RankName refers to.
    [Serializable]
    public class Rank
    {
        public string name;
        public SubRank[] subRanks;
    }
}
