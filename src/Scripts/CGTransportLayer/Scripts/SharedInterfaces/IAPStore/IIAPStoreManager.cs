/*
 * Interface for in-app purchases: Initialize with a container, validator settings and catalog,
 * then buy or restore by product id; outcomes come back through the events, the purchase ones
 * carrying a string.
 */
using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public interface IIAPStoreManager
    {
        event Action StoreInitialized;
        event Action StoreInitializeFailed;
        event Action<string> PurchaseCompleted;
        event Action<string> PurchaseFailed;
        event Action<string> PurchasePending;

        void Initialize(MonoBehaviour container, IAPServerValidatorSettings validatorSettings, IAPStoreCatalog storeCatalog);
        void InitiatePurchase(string productId);
        void RestorePurchase();
    }
}
