/*
 * Holds the shared state of the ad manager: the host behaviour whose coroutines run the request
 * loops, the enabled flag checked by request and show calls, and per-format dictionaries keyed by
 * ad unit id. Initialize must run before any request, show, destroy or restart that touches a
 * coroutine, because container is null until then. Restart resets interstitials, rewarded videos
 * and banners in that order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer.Development
{
	public partial class MoPubAdManager : IMoPubAdManager
	{
		#region ===  VARIABLES  ===

		MonoBehaviour container;
		/// <summary>
		/// This is false by default, so request calls do nothing until SetStatus(true).
		/// </summary>
		bool isEnabled;

		Dictionary<string, AdRequestData> bannerAdUnitRequestMapping = new Dictionary<string, AdRequestData>();
		Dictionary<string, bool> bannerAdUnitShownMapping = new Dictionary<string, bool>();

		Dictionary<string, AdRequestData> interstitialAdUnitRequestMapping = new Dictionary<string, AdRequestData>();
		/// <summary>
		/// A single zero entry means retries wait 0 seconds until SetInterstitialParameters
		/// replaces the array.
		/// </summary>
		int[] interstitialRequestIntervals = new int[] { 0 };

		/// <summary>
		/// Created once and reused for every one-second offline wait in both request loops.
		/// </summary>
		WaitForSeconds wf1sec = new WaitForSeconds(1);

		Dictionary<string, AdRequestData> rewardedAdUnitRequestMapping = new Dictionary<string, AdRequestData>();
		Dictionary<string, AdResult> rewardedAdUnitResultMapping = new Dictionary<string, AdResult>();
		int[] rewardedRequestIntervals = new int[] { 0 };

		Coroutine requestRewardedAdRoutine;
		bool rewardedAdRequesting;
		string rewardedShowFrom;

		#endregion

		public MoPubAdManager()
		{
		}

		public void Initialize(MonoBehaviour container, string anyAdUnitId)
		{
			this.container = container;

			if (anyAdUnitId != null)
				Log("Initialized");
			else
				Log("AnyAdUnitId is null");
		}

		public bool IsSdkInitialized()
		{
			return true;
		}

		public void EnableLocationSupport(bool shouldUseLocation)
		{
			Log("EnableLocationSupport : " + shouldUseLocation);
		}

		public void ReportApplicationOpen(string iTunesAppId = null)
		{
			Log("ReportApplicationOpen : " + iTunesAppId);
		}

		public string GetSdkName()
		{
			return "TestSDK";
		}

		public void SetStatus(bool enabled)
		{
			isEnabled = enabled;
		}

		public void Restart()
		{
			RestartInterstitial();
			RestartRewardedVideo();
			RestartBanner();
		}

		public void RestartInterstitial()
		{
			foreach (var kvp in interstitialAdUnitRequestMapping)
			{
				if (kvp.Value.requestRoutine != null)
					container.StopCoroutine(kvp.Value.requestRoutine);
				// Status returns to NONE while the ids stay registered; only the Disable methods
				// remove them.
				kvp.Value.requestStatus = AdRequestStatus.NONE;
			}
		}

		public void RestartRewardedVideo()
		{
			foreach (var kvp in rewardedAdUnitRequestMapping)
			{
				if (kvp.Value.requestRoutine != null)
					container.StopCoroutine(kvp.Value.requestRoutine);
				kvp.Value.requestStatus = AdRequestStatus.NONE;
			}
		}

		public void RestartBanner()
		{
			foreach (var kvp in bannerAdUnitRequestMapping)
			{
				if (kvp.Value.requestRoutine != null)
					container.StopCoroutine(kvp.Value.requestRoutine);
				// DestroyBanner only changes the entry object and the shown dictionary, so
				// enumerating this dictionary is not disturbed.
				DestroyBanner(kvp.Key);
			}
		}

		public void SendAnalyticEvent(string eventName)
		{
		}
	}
}
