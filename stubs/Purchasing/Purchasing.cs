// Stand-in for Unity IAP (UnityEngine.Purchasing): the products, the configuration builder, the store listener and
// controller interfaces, and the store itself (StandInStore). The store answers as an app store where nobody pays:
// every purchase fails with PaymentDeclined, and a restore restores nothing.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum InitializationFailureReason { NoProductsAvailable }

    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

    public class ProductDefinition
    {
        internal ProductDefinition(string id) { this.id = id; }

        public string id { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }

        public ProductDefinition definition { get; }

        /// <summary>The store's receipt of the purchase (Unity IAP's unified JSON form); null until bought.</summary>
        public string receipt { get; internal set; }
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        /// <summary>Connects the listener to the store: OnInitialized, or OnInitializeFailed when no product was added.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var store = new StandInStore(listener, builder.products);
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The app store. Nobody pays here: a purchase is answered with OnPurchaseFailed(PaymentDeclined), and a restore
    /// restores nothing.
    /// </summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
    {
        /// <summary>
        /// TEST ONLY: set by a test's own call, never by the game. The next purchase is paid: the store delivers it to
        /// ProcessPurchase with a receipt. The flag then goes back to false.
        /// </summary>
        public static bool NextPurchasePaid;

        readonly IStoreListener listener;
        readonly List<Product> all = new List<Product>();

        internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            foreach (var d in definitions) all.Add(new Product(d));
        }

        public void InitiatePurchase(string productId)
        {
            var product = all.Find(p => p.definition.id == productId);
            if (product == null)
            {
                Debug.Log("StandInStore - unknown product: " + productId);
                listener.OnPurchaseFailed(new Product(new ProductDefinition(productId)), PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (!NextPurchasePaid)
            {
                Debug.Log("StandInStore - purchase of " + productId + " not paid: payment declined");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            NextPurchasePaid = false;
            string transactionId = Guid.NewGuid().ToString("N");
            product.receipt = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "Store", "StandInStore" },
                { "TransactionID", transactionId },
                { "Payload", productId },
            });
            Debug.Log("StandInStore - purchase of " + productId + " paid, transaction " + transactionId);
            if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
                ConfirmPendingPurchase(product);
        }

        public void ConfirmPendingPurchase(Product product) => Debug.Log("StandInStore - purchase of " + product.definition.id + " finished");

        public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default(T);

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("StandInStore - restore: no purchase to restore");
            callback?.Invoke(true);
        }
    }
}
