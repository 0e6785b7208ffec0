/*
 * Keeps the player's current badge rank and picks ranks for AI players. The current sub-rank id is
 * stored in PlayerPrefs, with -1 meaning none, and Awake turns it back into a SubRank from
 * RankingData or falls back to ZeroRank. SetRank maps points to a sub-rank, and the next and
 * previous helpers step the id by one. GetRankID4Ai spreads AI ranks over three tiers using a
 * histogram kept between calls.
 */
using DalraVo;
using DalraVo.Achievement;
using System.Linq;
using UnityEngine;

namespace DalraVo.Ranking
{
    public class RankingManager : MonoBehaviour
    {
        private static RankingManager _instance;
        public static RankingManager Instance
        {
            get
            {
                return _instance;
            }
        }

        public RankingData  LevellingData;

        private static int rankID;

        public static int RankID
        {
            get
            {
                return PlayerPrefs.GetInt("CurrentRankID", -1);
            }
            set
            {
                PlayerPrefs.SetInt("CurrentRankID", value);
            }
        }

        private static SubRank _currentRank;
        public static SubRank CurrentRank
        {
            get
            {
                return _currentRank;
            }
            set
            {
                // Each set also saves the id, so the stored id and the cached rank change
                // together.
                RankID = value.subRankId;
                _currentRank = value;
            }
        }

        int[] AiRankHistogram = new int[3];

        // Use this for initialization
        void Awake()
        {
            _instance = this;

            if (RankID == -1)
            {
                CurrentRank = LevellingData.ZeroRank;
            }
            else
            {
                CurrentRank = GetRankWithID(RankID);
            }
        }

        public void SetRank(int value)
        {
            if (value <= LevellingData.TotalPoint)
            {
                SubRank targetRank = new SubRank
                {
                    subRankId = -1
                };

                // Keeps the last sub-rank in list order whose reachPoint has been reached. With
                // reachPoints 0, 10, 20 and value 15, it picks the one at 10.
                foreach (Rank rank in LevellingData.Ranking)
                {
                    foreach (SubRank subRank in rank.subRanks)
                    {
                        if (value >= subRank.reachPoint)
                        {
                            targetRank = subRank;
                        }
                    }
                }

                if (targetRank.subRankId == -1)
                {
                    CurrentRank = LevellingData.ZeroRank;
                }
                else
                {
                    CurrentRank = targetRank;
                }
            }
            else
            {
                // Points above TotalPoint give the last sub-rank of the last tier.
                SubRank lastRank = LevellingData.Ranking.Last().subRanks.Last();
                CurrentRank = lastRank;
            }
        }

        private int GetPreviousRankID()
        {
            if (CurrentRank.subRankId > 0)
            {
                return CurrentRank.subRankId - 1;
            }

            return -1;
        }

        /// <summary>
        /// Ids are treated as consecutive; the last id, RankCount - 1, has no next and gives -1.
        /// </summary>
        private int GetNextRankID()
        {
            if (CurrentRank.subRankId < LevellingData.RankCount - 1)
            {
                return CurrentRank.subRankId + 1;
            }

            return -1;
        }

        public SubRank GetNextRank()
        {
            return GetRankWithID(GetNextRankID());
        }

        public SubRank GetPrevRank()
        {
            return GetRankWithID(GetPreviousRankID());
        }

        public int Remaining4NextLevel(int currentValue)
        {
            SubRank nextRank = GetNextRank();

            if (nextRank.subRankId != -1)
            {
                // With the next rank at 20 and value 12, the result is 8. Once the next rank is
                // reached, the sum below equals its reachPoint: current 10, next 20 and value 25
                // give 20.
                int remaining = nextRank.reachPoint - currentValue;

                if (remaining <= 0)
                {
                    return CurrentRank.reachPoint + (nextRank.reachPoint - CurrentRank.reachPoint);
                }
                else
                {
                    return remaining;
                }
            }
            else
            {
                return 0;
            }
        }

        public bool CanOpenABadge(int currentValue)
        {
            SubRank currentRank = CurrentRank;
            if (currentRank.subRankId != LevellingData.RankCount - 1)
            {
                // True once the points reach the next sub-rank: next at 20 and value 20 give true.
                // Always false at the last id.
                return GetNextRank().reachPoint <= currentValue;
            }

            return false;
        }

        public SubRank GetRankWithID(int id)
        {
            SubRank _rank = new SubRank
            {
                subRankId = -1
            };

            foreach (Rank r in LevellingData.Ranking)
            {
                // Tiers are searched in order and the first sub-rank with the id wins; no match
                // leaves subRankId at -1.
                SubRank temp = r.subRanks.FirstOrDefault(s => s.subRankId == id);
                if (temp.subRankName != null)
                {
                    _rank = temp;
                    break;
                }
            }

            return _rank;
        }

        public int GetRankID4Ai(int totalAiCount)
        {
            // Starts at 1 to count the AI being ranked, so on a fresh histogram call k sees k.
            // With 30 AIs, call 1 (3.3%) gets gold, calls 2 to 5 get silver and calls from 6 on
            // get bronze.
            int totalAssignedAi = 1;

            for (int i = 0; i < AiRankHistogram.Length; i++)
            {
                totalAssignedAi += AiRankHistogram[i];
            }

            float anAi2AllAiRate = ((float)totalAssignedAi / totalAiCount) * 100f;

            if (totalAssignedAi == totalAiCount)
            {
                // Resets after the last AI of a round. The increment below still lands in the
                // fresh array, so the next round starts with one count.
                AiRankHistogram = new int[3];
            }

            if (anAi2AllAiRate < 5f)
            {
                AiRankHistogram[2] += 1;
                return GetGoldID();
            }
            else if (anAi2AllAiRate < 20f)
            {
                AiRankHistogram[1] += 1;
                return GetSilverID();
            }
            else
            {
                AiRankHistogram[0] += 1;
                return GetBronzeID();
            }
        }

        private int GetBronzeID()
        {
            // Random.Range with ints excludes the max, so this gives 0 to count - 1; silver and
            // gold use the same form starting from 6 and 12.
            return UnityEngine.Random.Range(0, LevellingData.Ranking[0].subRanks.Length);
        }

        private int GetSilverID()
        {
            return UnityEngine.Random.Range(6, 6 + LevellingData.Ranking[1].subRanks.Length);
        }

        private int GetGoldID()
        {
            return UnityEngine.Random.Range(12, 12 + LevellingData.Ranking[2].subRanks.Length);
        }

        public void SendAnalytic(int rankId)
        {
            try
            {
                // Rank 3 sends "GD_Player_Badge_3"; errors are only logged.
                AnalyticUtility.SendEvent(string.Format("GD_Player_Badge_{0}", rankId));
                AnalyticUtility.LogGD_PlayerBadgeEvent(rankId);
            }
            catch (System.Exception e)
            {
                Debug.Log("error : " + e);
            }
        }
    }
}
