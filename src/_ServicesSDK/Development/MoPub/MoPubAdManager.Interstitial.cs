/*
 * Runs a retrying request loop for each interstitial ad unit as a coroutine on the container set
 * in Initialize. RequestInterstitialAd starts RequestInterstitialRoutine only when the unit has no
 * routine. The routine waits, draws a random outcome and repeats until the result is FILLED, then
 * clears its handle. IsInterstitialReady gates ShowInterstitialAd, which raises
 * OnInterstitialShowEvent with CLOSE, resets the unit and at once starts a new request so the next
 * ad begins loading. Requests and shows do nothing while SetStatus(false) is in effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer.Development
{
	public partial class MoPubAdManager
	{
		public event Action<string, AdResult> OnInterstitialShowEvent;

		public void SetupInterstitial(string[] interstitialAdUnits)
		{
			if (interstitialAdUnits != null)
			{
				for (int i = 0; i < interstitialAdUnits.Length; i++)
				{
					var adUnitId = interstitialAdUnits[i];
					if (!interstitialAdUnitRequestMapping.ContainsKey(adUnitId))
						interstitialAdUnitRequestMapping.Add(adUnitId, new AdRequestData(AdRequestStatus.NONE, null));
				}
			}
		}

		public void SetInterstitialParameters(int[] requestWaitIntervals)
		{
			interstitialRequestIntervals = requestWaitIntervals;
		}

		public void RequestInterstitialAd(string adUnitId)
		{
			if (!isEnabled)
				return;
			
			// The null-routine check keeps at most one request loop per unit. Unknown ids are
			// ignored.
			if (interstitialAdUnitRequestMapping.ContainsKey(adUnitId) && interstitialAdUnitRequestMapping[adUnitId].requestRoutine == null)
				interstitialAdUnitRequestMapping[adUnitId].requestRoutine = container.StartCoroutine(RequestInterstitialRoutine(adUnitId));
		}

		public void ShowInterstitialAd(string adUnitId)
		{
			AdRequestData adRequestData;
			if (IsInterstitialReady(adUnitId) && interstitialAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
			{
				Log(string.Format("ShowInterstitialAd -> adUnitId : {0}", adUnitId));

				if (OnInterstitialShowEvent != null)
					OnInterstitialShowEvent(adUnitId, AdResult.CLOSE);

				// Changes made through adRequestData alter the stored entry, because AdRequestData
				// is a reference type, as the indexer assignments in the routine require. The
				// status must be NONE before restarting, or the routine would only log and end.
				if (adRequestData.requestRoutine != null)
					container.StopCoroutine(adRequestData.requestRoutine);
				adRequestData.requestRoutine = null;
				adRequestData.requestStatus = AdRequestStatus.NONE;
				
				adRequestData.requestRoutine = container.StartCoroutine(RequestInterstitialRoutine(adUnitId));
			}
		}

		public bool IsInterstitialReady(string adUnitId)
		{
			if (!isEnabled)
				return false;

			AdRequestData adRequestData;
			return interstitialAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData) && adRequestData.requestStatus == AdRequestStatus.FILLED;
		}

		public void DestroyInterstitialAd(string adUnitId)
		{
			AdRequestData adRequestData;
			if (interstitialAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
			{
				if (adRequestData.requestRoutine != null)
					container.StopCoroutine(adRequestData.requestRoutine);
				adRequestData.requestRoutine = null;
				adRequestData.requestStatus = AdRequestStatus.NONE;
			}
		}

		public void DisableInterstitialAd()
		{
			// Every running loop is stopped before the ids are removed, because a loop left
			// running would index an id that no longer exists.
			RestartInterstitial();
			interstitialAdUnitRequestMapping.Clear();
		}

		public void EnableInterstitialAd(string[] interstitialAdUnits)
		{
			if (interstitialAdUnits != null)
			{
				for (int i = 0; i < interstitialAdUnits.Length; i++)
				{
					var adUnitId = interstitialAdUnits[i];
					if (!interstitialAdUnitRequestMapping.ContainsKey(adUnitId))
						interstitialAdUnitRequestMapping.Add(adUnitId, new AdRequestData(AdRequestStatus.NONE, null));
				}
			}
		}

		public bool IsInterstitialEnabled()
		{
			return interstitialAdUnitRequestMapping.Count > 0;
		}

		IEnumerator RequestInterstitialRoutine(string adUnitId, int intervalIndex = 0)
		{
			AdRequestData adRequestData;
			if (interstitialAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
			{
				if (adRequestData.requestStatus == AdRequestStatus.NONE)
				{
					interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.REQUESTING;

					// Clamping keeps the index on the last interval, so the final wait repeats.
					// With intervals {5, 10, 30}, the waits are 5, 10, 30, 30 and so on, in
					// seconds.
					if (intervalIndex >= interstitialRequestIntervals.Length)
						intervalIndex = interstitialRequestIntervals.Length - 1;

					do
					{
						// While offline, each try waits one second instead of the interval, but it
						// still advances the index and draws an outcome.
						if (Application.internetReachability == NetworkReachability.NotReachable)
							yield return wf1sec;
						else
							yield return new WaitForSeconds(interstitialRequestIntervals[intervalIndex]);

						intervalIndex++;
						if (intervalIndex >= interstitialRequestIntervals.Length)
							intervalIndex = interstitialRequestIntervals.Length - 1;

						Log("Interstitial request -> adUnitId : " + adUnitId);

						// The split matches banners: 85 in 100 give FILLED, 10 give NO_FILL and 5
						// give ERROR. Only FILLED ends the loop, so NO_FILL and ERROR lead to
						// another wait and draw.
						int rand = UnityEngine.Random.Range(0, 100);
						if (rand < 85)
							interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.FILLED;
						else if (rand < 95)
							interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NO_FILL;
						else
							interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.ERROR;

						Log(string.Format("Interstitial request -> result : {0} - adUnitId : {1}", interstitialAdUnitRequestMapping[adUnitId].requestStatus, adUnitId));
					}
					while (interstitialAdUnitRequestMapping[adUnitId].requestStatus != AdRequestStatus.FILLED);
				}
				else if (adRequestData.requestStatus == AdRequestStatus.REQUESTING)
				{
					Log("Interstitial already requesting -> adUnitId : " + adUnitId);
				}
				else if (adRequestData.requestStatus == AdRequestStatus.FILLED)
				{
					Log("Interstitial already loaded adUnitId -> adUnitId : " + adUnitId);
				}

				// Clearing the handle after the loop ends lets RequestInterstitialAd start a fresh
				// loop later.
				interstitialAdUnitRequestMapping[adUnitId].requestRoutine = null;
			}
			else
			{
				Log("AdUnitId not found : " + adUnitId);
			}
		}
	}
}
