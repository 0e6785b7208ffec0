using System;

using UnityEngine;


namespace DalraVo.TransportLayer.Development
{
    public class CrossPromotionManager : ICrossPromotionManager
    {
        #region Propoerties

        /// <summary>
        /// Nothing in this class raises either event, so subscribers are never called.
        /// </summary>
        public event Action<Texture2D> OnCrossPromotionLoaded;
        public event Action OnCrossPromotionFailed;

        #endregion

        #region Contructor
        public CrossPromotionManager()
        {
        }
        #endregion

        #region Initialize
        public void Initialize(MonoBehaviour container, CrossPromotionConfig config)
        {
        }
        #endregion

        #region Proeprties
        public Texture2D GetAdTexture()
        {
            return null;
        }
        public bool IsAdLoaded()
        {
            return false;
        }
        public bool IsAdShowed()
        {
            return false;
        }
        #endregion

        #region CrossPromotion Actions
        public void RequestAd(int session)
        {
        }
        public void ShowStorePage(int session)
        {
        }
        #endregion
    }
}
