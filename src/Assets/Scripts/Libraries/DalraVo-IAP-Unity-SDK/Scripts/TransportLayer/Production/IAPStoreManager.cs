/*
 * Runs in-app purchases over Unity IAP. Initialize registers every catalog product with Unity's
 * builder and starts UnityPurchasing with this object as listener; OnInitialized then stores the
 * controller and extensions and opens purchases. A purchase the store reports goes from
 * ProcessPurchase to an IAPServerValidator coroutine on the container MonoBehaviour.
 * HandleValidationResult turns the verdict into a catalog status and one of the Purchase events. A
 * purchase asked for before initialization fails at once through PurchaseFailed.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace DalraVo.TransportLayer.Production
{
    /// <summary>
    /// The in-app store over Unity IAP. A purchase the store reports counts only once the receipt-validation server
    /// has verified its receipt: then the product is marked Purchased and the store transaction is finished.
    /// </summary>
    public class IAPStoreManager : IIAPStoreManager, IStoreListener
    {
        #region Service Events

        public event Action StoreInitialized;
        public event Action StoreInitializeFailed;

        public event Action<string> PurchaseCompleted;
        /// <summary>
        /// Raises the event only when it has subscribers; with none the event field is null and
        /// invoking it would throw.
        /// </summary>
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

        #endregion


        #region Fields

        /// <summary>
        /// Hosts the validation coroutines, which this class cannot start itself because it is no
        /// MonoBehaviour.
        /// </summary>
        private MonoBehaviour container;

        private IAPStoreCatalog storeCatalog;

        private IAPServerValidator serverValidator;

        /// <summary>
        /// Null until OnInitialized sets it; InitiatePurchase and RestorePurchase check
        /// isInitialized before they use it or the extensions.
        /// </summary>
        private IStoreController storeController;

        private IExtensionProvider storeExtensions;

        /// <summary>
        /// Set only in OnInitialized, so after a failed initialization purchases keep failing and
        /// restores do nothing.
        /// </summary>
        private bool isInitialized = false;

        #endregion


        #region Initialize

        public void Initialize(MonoBehaviour container, IAPServerValidatorSettings validatorSettings, IAPStoreCatalog storeCatalog)
        {
            this.container = container;

            this.storeCatalog = storeCatalog;
            // Initialized before the loop below reads its productList.
            this.storeCatalog.Initialize();

            serverValidator = new IAPServerValidator();
            serverValidator.Initialize(validatorSettings);

            // Registers each catalog product under its id, with its type mapped to Unity's by
            // ToStoreProductType.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (ProductInfo productInfo in storeCatalog.productList)
            {
                builder.AddProduct(productInfo.id, ToStoreProductType(productInfo.type));
            }

            // The result arrives later, in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        public bool IsInitialized()
        {
            return isInitialized;
        }

        #endregion


        #region Actions

        public bool IsProductInList(string productId)
        {
            // False when Initialize has not run yet (no catalog) or the catalog has no entry for
            // the id.
            return storeCatalog != null && storeCatalog.GetProductInfo(productId) != null;
        }

        public void InitiatePurchase(string productId)
        {
            // Fails through the event rather than silently, so a caller waiting on this product
            // still gets a result.
            if (!IsInitialized())
            {
                Debug.LogWarningFormat("IAPStoreManager - store not initialized, purchase of {0} failed", productId);
                SendPurchaseFailed(productId);
                return;
            }

            // The outcome comes back through ProcessPurchase or OnPurchaseFailed.
            storeController.InitiatePurchase(productId);
        }

        public void RestorePurchase()
        {
            if (!IsInitialized())
                return;

            // Restores run only on iOS and Android; on other platforms the call does nothing.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(HandleRestoreTransactionsCallback);
            else if (Application.platform == RuntimePlatform.Android)
                storeExtensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(HandleRestoreTransactionsCallback);
        }

        #endregion


        #region Store Listener

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
            storeExtensions = extensions;
            isInitialized = true;

            // Fires only after the controller and the flag are set, so its handlers can start a
            // purchase at once.
            if (StoreInitialized != null)
                StoreInitialized();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogWarningFormat("IAPStoreManager - store initialization failed : {0}", error);

            if (StoreInitializeFailed != null)
                StoreInitializeFailed();
        }

        /// <summary>
        /// The store reports a paid purchase: its receipt goes to the validation server, and the transaction stays
        /// pending until the server has verified it.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Product product = e.purchasedProduct;

            // An unknown product is completed without validation, catalog status or any Purchase
            // event.
            if (!IsProductInList(product.definition.id))
            {
                Debug.LogWarningFormat("IAPStoreManager - purchased product not in catalog : {0}", product.definition.id);
                return PurchaseProcessingResult.Complete;
            }

            // The validator calls HandleValidationResult with its verdict and the same product.
            container.StartCoroutine(serverValidator.ValidateReceiptOnServer(product, HandleValidationResult));
            // Keeps the transaction open; only the VERIFIED branch of HandleValidationResult calls
            // ConfirmPendingPurchase.
            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// Store-side failures skip the validator and leave the catalog status as it was.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.LogFormat("IAPStoreManager - purchase of {0} failed : {1}", product.definition.id, failureReason);
            SendPurchaseFailed(product.definition.id);
        }

        #endregion


        private void HandleValidationResult(IAPServerValidationResult result, Product product)
        {
            string productId = product.definition.id;

            switch (result)
            {
                // The status is saved before the confirmation and the event, so PurchaseCompleted
                // handlers already see the product as Purchased.
                case IAPServerValidationResult.VERIFIED:
                    storeCatalog.SetPurchaseStatus(productId, PurchaseStatus.Purchased);
                    storeController.ConfirmPendingPurchase(product);
                    SendPurchaseCompleted(productId);
                    break;

                case IAPServerValidationResult.FAILED:
                    // A refused receipt is not confirmed to the store
                    storeCatalog.SetPurchaseStatus(productId, PurchaseStatus.Invalid);
                    SendPurchaseFailed(productId);
                    break;

                // Covers PENDING and any other value.
                default:
                    // No verdict yet: the store delivers the pending purchase again later
                    storeCatalog.SetPurchaseStatus(productId, PurchaseStatus.Pending);
                    SendPurchasePending(productId);
                    break;
            }
        }

        /// <summary>
        /// Only logs the outcome.
        /// </summary>
        private void HandleRestoreTransactionsCallback(bool success)
        {
            Debug.Log("Transactions restored: " + success);
        }

        /// <summary>
        /// Consumable and Subscription keep their kind; every other value becomes NonConsumable.
        /// </summary>
        private static UnityEngine.Purchasing.ProductType ToStoreProductType(ProductType type)
        {
            switch (type)
            {
                case ProductType.Consumable:
                    return UnityEngine.Purchasing.ProductType.Consumable;
                case ProductType.Subscription:
                    return UnityEngine.Purchasing.ProductType.Subscription;
                default:
                    return UnityEngine.Purchasing.ProductType.NonConsumable;
            }
        }
    }
}
