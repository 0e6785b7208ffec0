/*
 * Interface for cross-promotion: initialize with a config, request an ad, read its texture and
 * open its store page.
 */
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public interface ICrossPromotionManager
    {
        void Initialize(MonoBehaviour container, CrossPromotionConfig config);
        Texture2D GetAdTexture();
        bool IsAdLoaded();
        void RequestAd(int session);
        void ShowStorePage(int session);
    }
}
