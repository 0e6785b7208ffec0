/*
 * Rank settings asset. RankingManager treats RankCount - 1 as the last sub-rank id, TotalPoint as
 * the point cap and ZeroRank as the rank below every reachPoint.
 */
using DalraVo;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.Ranking
{
    [CreateAssetMenu(fileName = "RankingDataStorage", menuName = "RankingSystem/RankingData")]
    public class RankingData : ScriptableObject
    {
        public int 						RankCount;
        public int 						TotalPoint;
		public bool						AutoName;

		public SubRank 					ZeroRank;

        public List<Rank> 				Ranking = new List<Rank>();

        public AnimationCurve	        RankingCurve = new AnimationCurve();
    }
}
