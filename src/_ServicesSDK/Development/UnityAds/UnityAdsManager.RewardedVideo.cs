/*
 * Shows rewarded ads while enabled, keeping the caller's source tag in rewardedShowFrom so
 * FireRewardedShowEvent can pass it along with the placement and result.
 */
using System;

namespace DalraVo.TransportLayer.Development
{
	public partial class UnityAdsManager
	{
		public event Action<string, string, AdResult> OnRewardedShowEvent;

		/// <summary>
		/// Is rewarded enabled
		/// </summary>
		/// <returns></returns>
		public bool IsRewardedReady()
		{
			return isEnabled;
		}

		/// <summary>
		/// Show a rewarded
		/// </summary>
		public void ShowRewarded(string from)
		{
			if (!isEnabled || !IsRewardedReady())
				return;
			rewardedShowFrom = from;
			Log("ShowRewarded - from : " + from);

			// Values 0 to 79 give REWARD, 80 to 94 give CLOSE and 95 to 99 give ERROR.
			int randResult = UnityEngine.Random.Range(0, 100);
			if (randResult < 80)
				HandleRewardedShowResult(AdResult.REWARD);
			else if (randResult < 95)
				HandleRewardedShowResult(AdResult.CLOSE);
			else
				HandleRewardedShowResult(AdResult.ERROR);
		}
	}
}
