namespace DalraVo.TransportLayer.Development
{
	public partial class UnityAdsManager
	{
		/// <summary>
		/// Enable / Disable the UnityAds SDK
		/// </summary>
		/// <param name="enabled">enabled</param>
		public void SetStatus(bool enabled)
		{
			isEnabled = enabled;
		}

		/// <summary>
		/// Handle interstitial show result
		/// </summary>
		/// <param name="result"></param>
		void HandleInterstitialShowResult(AdResult result)
		{
			// Subscribers run synchronously inside the Show call.
			Log(string.Format("HandleInterstitialShowResult: {0}", result));
			FireInterstitialShowEvent(result);
		}

		/// <summary>
		/// Fire interstitial show event
		/// </summary>
		/// <param name="result"></param>
		void FireInterstitialShowEvent(AdResult result)
		{
			if (OnInterstitialShowEvent != null)
				OnInterstitialShowEvent(interstitialPlacement, result);
		}

		void HandleRewardedShowResult(AdResult result)
		{
			Log(string.Format("HandleRewardedShowResult: {0}", result));
			FireRewardedShowEvent(result);
		}

		void FireRewardedShowEvent(AdResult result)
		{
			if (OnRewardedShowEvent != null)
				OnRewardedShowEvent(rewardedPlacement, rewardedShowFrom, result);
		}

		/// <summary>
		/// Print log
		/// </summary>
		/// <param name="log"></param>
		void Log(string log)
		{
		}
	}
}
