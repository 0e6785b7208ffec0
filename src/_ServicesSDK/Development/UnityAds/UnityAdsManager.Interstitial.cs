/*
 * Shows interstitials by drawing a random outcome and passing it through
 * HandleInterstitialShowResult to OnInterstitialShowEvent along with the stored placement.
 * Readiness is just the enabled flag.
 */
using System;

namespace DalraVo.TransportLayer.Development
{
	public partial class UnityAdsManager
	{
		public event Action<string, AdResult> OnInterstitialShowEvent;

		/// <summary>
		/// Is interstitial enabled
		/// </summary>
		/// <returns></returns>
		public bool IsInterstitialReady()
		{
			return isEnabled;
		}

		/// <summary>
		/// Show an interstitial
		/// </summary>
		public void ShowInterstitial()
		{
			if (!isEnabled || !IsInterstitialReady())
				return;
			Log("ShowInterstitial");

			// Values 0 to 94 report CLOSE and 95 to 99 report ERROR.
			int randResult = UnityEngine.Random.Range(0, 100);
			if (randResult < 80)
				HandleInterstitialShowResult(AdResult.CLOSE);
			else if (randResult < 95)
				HandleInterstitialShowResult(AdResult.CLOSE);
			else
				HandleInterstitialShowResult(AdResult.ERROR);
		}
	}
}
