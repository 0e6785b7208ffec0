/*
 * Tracks rewarded ad units with the same retrying coroutine scheme as interstitials, but in its
 * own dictionaries and interval array. RequestRewardedVideo starts RequestRewardedAdRoutine for a
 * unit with no running loop, and that loop waits and draws outcomes until one is FILLED.
 * ShowRewardedVideo then draws REWARD, CLOSE or ERROR, raises OnRewardedVideoShowEvent with the
 * caller's source tag and resets the unit to NONE. Unlike interstitials, showing does not start a
 * new request, so the caller must request again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer.Development
{
	public partial class MoPubAdManager
	{
		public event Action<string, string, AdResult> OnRewardedVideoShowEvent;

		public void SetupRewardedVideo(string[] rewardedAdUnits)
		{
			if (rewardedAdUnits != null)
			{
				for (int i = 0; i < rewardedAdUnits.Length; i++)
				{
					var adUnitId = rewardedAdUnits[i];
					if (!rewardedAdUnitRequestMapping.ContainsKey(adUnitId))
					{
						rewardedAdUnitRequestMapping.Add(adUnitId, new AdRequestData(AdRequestStatus.NONE, null));
						// Each new id also gets a result entry that starts at NONE. Duplicates and
						// a null array add nothing.
						rewardedAdUnitResultMapping.Add(adUnitId, AdResult.NONE);
					}
				}
			}
		}

		public void SetupRichMedia(string[] richMediaAdUnits)
		{
			// Rich media ids go into the same dictionaries as rewarded ids, so they share
			// requests, readiness and show events.
			SetupRewardedVideo(richMediaAdUnits);
		}

		public void SetRewardedVideoParameters(int[] requestWaitIntervals)
		{
			// The array is kept as given and read by every later request loop, which steps through
			// it and clamps at its last entry.
			rewardedRequestIntervals = requestWaitIntervals;
		}

		public void RequestRewardedVideo(string adUnitId)
		{
			if (!isEnabled)
				return;

			if (rewardedAdUnitRequestMapping.ContainsKey(adUnitId) && rewardedAdUnitRequestMapping[adUnitId].requestRoutine == null)
				rewardedAdUnitRequestMapping[adUnitId].requestRoutine = container.StartCoroutine(RequestRewardedAdRoutine(adUnitId));
		}

		public bool HasRewardedVideo(string adUnitId)
		{
			if (!isEnabled)
				return false;

			return rewardedAdUnitRequestMapping.ContainsKey(adUnitId) && rewardedAdUnitRequestMapping[adUnitId].requestStatus == AdRequestStatus.FILLED;
		}

		public List<Reward> GetAvailableRewards(string adUnitId)
		{
			// A new, empty list is returned on each call, whatever the id.
			List<Reward> rewards = new List<Reward>();
			return rewards;
		}

		public void SelectReward(string adUnitId, Reward selectedReward)
		{
			Log(string.Format("SelectReward -> adUnitId : {0} - selectedRewardLabel : {1} - selectedRewardAmount : {2}", adUnitId, selectedReward.Label, selectedReward.Amount));
		}

		public void ShowRewardedVideo(string adUnitId, string from)
		{
			if (HasRewardedVideo(adUnitId))
			{
				rewardedShowFrom = from;
				AdRequestData adRequestData;

				if (rewardedAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
				{
					Log(string.Format("ShowRewardedVideo -> adUnitId : {0} - from : {1}", adUnitId, from));

					// Values 0 to 84 give REWARD, 85 to 94 give CLOSE and 95 to 99 give ERROR, so
					// 85 in 100 shows end with a reward.
					int rand = UnityEngine.Random.Range(0, 100);
					AdResult adResult;
					if (rand < 85)
						adResult = AdResult.REWARD;
					else if (rand < 95)
						adResult = AdResult.CLOSE;
					else
					    adResult = AdResult.ERROR;

					if (OnRewardedVideoShowEvent != null)
						OnRewardedVideoShowEvent(adUnitId, from, adResult);

					// Stopping the loop and resetting to NONE makes HasRewardedVideo false until a
					// new RequestRewardedVideo loop reaches FILLED.
					if (adRequestData.requestRoutine != null)
						container.StopCoroutine(adRequestData.requestRoutine);
					adRequestData.requestRoutine = null;
					adRequestData.requestStatus = AdRequestStatus.NONE;
				}
			}
		}
		
		IEnumerator RequestRewardedAdRoutine(string adUnitId, int intervalIndex = 0)
		{
			AdRequestData adRequestData;
			if (rewardedAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
			{
				if (adRequestData.requestStatus == AdRequestStatus.NONE)
				{
					rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.REQUESTING;

					if (intervalIndex >= rewardedRequestIntervals.Length)
						intervalIndex = rewardedRequestIntervals.Length - 1;

					do
					{
						// Offline tries wait one second. Otherwise, intervals {2, 4} give waits of
						// 2, 4, 4 and so on until a draw is FILLED.
						if (Application.internetReachability == NetworkReachability.NotReachable)
							yield return wf1sec;
						else
							yield return new WaitForSeconds(rewardedRequestIntervals[intervalIndex]);

						intervalIndex++;
						if (intervalIndex >= rewardedRequestIntervals.Length)
							intervalIndex = rewardedRequestIntervals.Length - 1;

						Log("Rewarded request -> adUnitId : " + adUnitId);

						int rand = UnityEngine.Random.Range(0, 100);
						if (rand < 85)
							rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.FILLED;
						else if (rand < 95)
							rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NO_FILL;
						else
							rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.ERROR;

						Log(string.Format("Rewarded request -> result : {0} - adUnitId : {1}", rewardedAdUnitRequestMapping[adUnitId].requestStatus, adUnitId));
					}
					while (rewardedAdUnitRequestMapping[adUnitId].requestStatus != AdRequestStatus.FILLED);
				}
				else if (adRequestData.requestStatus == AdRequestStatus.REQUESTING)
				{
					Log("Rewarded already requesting -> adUnitId : " + adUnitId);
				}
				else if (adRequestData.requestStatus == AdRequestStatus.FILLED)
				{
					Log("Rewarded already loaded -> adUnitId : " + adUnitId);
				}

				// Clearing the handle after the loop ends lets RequestRewardedVideo start another
				// loop.
				rewardedAdUnitRequestMapping[adUnitId].requestRoutine = null;
			}
			else
			{
				Log("AdUnitId not found : " + adUnitId);
			}
		}
	}
}
