/*
 * Offers a simulated store. Initialize keeps the catalog, initializes it and marks the store
 * ready. Purchases succeed or fail at random and record the result in the catalog before the
 * matching event is raised. StoreInitialized and StoreInitializeFailed are raised only when a
 * caller invokes OnInitialized or OnInitializeFailed, and Initialize calls neither.
 */
using System;

using UnityEngine;

namespace DalraVo.TransportLayer.Development
{
    public class IAPStoreManager : IIAPStoreManager
    {
        #region Serivce Events

        public event Action StoreInitialized;
        public event Action StoreInitializeFailed;

        public event Action<string> PurchaseCompleted;
        private void SendPurchaseCompleted(string productId)
        {
            if (PurchaseCompleted != null)
                PurchaseCompleted(productId);
        }

        public event Action<string> PurchaseFailed;
        private void SendPurchaseFailed(string productId)
        {
            if (PurchaseFailed != null)
                PurchaseFailed(productId);
        }

        public event Action<string> PurchasePending;
        private void SendPurchasePending(string productId)
        {
            if (PurchasePending != null)
                PurchasePending(productId);
        }

        public event Action<bool> TransactionsRestored;
        private void SendTransactionsRestored(bool restored)
        {
            if (TransactionsRestored != null)
                TransactionsRestored(restored);
        }

        #endregion


        #region Fields

        private MonoBehaviour container;

        private IAPStoreCatalog storeCatalog;

        #region State Fields

        private bool isInitialized = false;

        #endregion

        #endregion


        #region Constructor
        public IAPStoreManager()
        {
        }
        #endregion

        #region Initialize
        /// <summary>
        /// validatorSettings is not kept. storeCatalog must be non-null, because its Initialize is
        /// called right away.
        /// </summary>
        public void Initialize(MonoBehaviour container, IAPServerValidatorSettings validatorSettings, IAPStoreCatalog storeCatalog)
        {
            //container
            this.container = container;

            this.storeCatalog = storeCatalog;
            this.storeCatalog.Initialize();

            isInitialized = true;
        }
        public bool IsInitialized()
        {
            return isInitialized;
        }
        #endregion

        #region Actions
        /// <summary>
        /// Does a linear scan by id. Before Initialize, storeCatalog is null and the scan throws
        /// NullReferenceException.
        /// </summary>
        public bool IsProductInList(string productId)
        {
            foreach (ProductInfo productInfo in storeCatalog.productList)
            {
                if (productInfo.id == productId)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Any product in the catalog counts as available.
        /// </summary>
        public bool IsProductAvailabletoPurchase(string productId)
        {
            return IsProductInList(productId);
        }
        public void InitiatePurchase(string productId)
        {
            // The integer overload of Random.Range excludes the maximum, so it returns 0 to 99.
            // The 20 values from 0 to 19 make about 20% of purchases fail. The method does not
            // check initialization or whether the product is in the catalog.
            int randomValue = UnityEngine.Random.Range(0, 100);
            if (randomValue < 20)
            {
                storeCatalog.SetPurchaseStatus(productId, PurchaseStatus.Invalid);
                SendPurchaseFailed(productId);
            }
            else
            {
                storeCatalog.SetPurchaseStatus(productId, PurchaseStatus.Purchased);
                SendPurchaseCompleted(productId);
            }
        }
        #endregion

        public void OnInitialized()
        {
            if (StoreInitialized != null)
                StoreInitialized();
        }
        public void OnInitializeFailed()
        {
            if (StoreInitializeFailed != null)
                StoreInitializeFailed();
        }


        #region APPLE ONLY FEATURES

        public void RestorePurchase()
        {
            // Only runs when initialized and on an iPhone player. It then always reports success;
            // on any other platform no event is raised.
            if (IsInitialized() && Application.platform == RuntimePlatform.IPhonePlayer)
            {
                HandleRestoreTransactionsCallback(true);
            }
        }

        protected void HandleRestoreTransactionsCallback(bool success)
        {
            Debug.Log("Transactions restored: " + success);
            SendTransactionsRestored(success);
        }

        #endregion
    }
}
