using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public interface ICrossPromotionManager
    {
        event Action<Texture2D> OnCrossPromotionLoaded;
        event Action OnCrossPromotionFailed;

        void Initialize(MonoBehaviour container, CrossPromotionConfig config);
        Texture2D GetAdTexture();
        bool IsAdLoaded();
        bool IsAdShowed();
        void RequestAd(int session);
        void ShowStorePage(int session);
    }
}
