using System;
using UnityEngine;

namespace DalraVo.Ranking
{
    // A badge. subRankId runs over all ranks (0, 1, 2 ...); a default SubRank (subRankName null) means "not found".
    [Serializable]
    public struct SubRank
    {
        /// <summary>
        /// A struct, so changing a copied SubRank leaves the stored one untouched.
        /// </summary>
        public int subRankId;
        public string subRankName;
        public string RankName;
        public int reachPoint;
        public Sprite rankBadge;
    }
}
