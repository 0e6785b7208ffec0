using System;

namespace DalraVo.TransportLayer
{
    public interface IUnityAdsManager
    {
        void Initialize(string gameId, string interstitialPlacement, string rewardedPlacement);
        bool IsInitialized();
        void SetStatus(bool enabled);

        event Action<string, AdResult> OnInterstitialShowEvent;
        bool IsInterstitialReady();
        void ShowInterstitial();

        event Action<string, string, AdResult> OnRewardedShowEvent;
        bool IsRewardedReady();
        void ShowRewarded(string from);
    }
}
