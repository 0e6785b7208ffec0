namespace DalraVo.TransportLayer.Development
{
	public partial class UnityAdsManager : IUnityAdsManager
	{
		#region ===  VARIABLES  ===
		bool isEnabled;
		
		string interstitialPlacement;
		
		string rewardedPlacement;
		string rewardedShowFrom;
		
		#endregion
		
		public UnityAdsManager()
		{
		}

		/// <summary>
		/// Initialize UnityAds SDK
		/// </summary>
		/// <param name="gameId">GameId / AppId</param>
		/// <param name="interstitialPlacement">Interstitial PlacementId</param>
		/// <param name="rewardedPlacement">Rewarded PlacementId</param>
		public void Initialize(string gameId, string interstitialPlacement, string rewardedPlacement)
		{
			// Only the placements are kept. They become the first argument of the show events.
			this.interstitialPlacement = interstitialPlacement;
			this.rewardedPlacement = rewardedPlacement;

			Log("Initialized");
		}

		/// <summary>
		/// Is UnityAds SDK initialized
		/// </summary>
		/// <returns></returns>
		public bool IsInitialized()
		{
			// Always true, since there is no start-up to wait for.
			return true;
		}
	}
}
