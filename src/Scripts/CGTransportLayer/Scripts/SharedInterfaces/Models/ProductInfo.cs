/*
 * Describes one store product: its id, product type, per-store ids, display metadata and runtime
 * purchase status. IAPStoreCatalog finds products by id and writes purchaseStatus. SetMeta
 * replaces the display fields and then raises OnMetaChanged so listeners can refresh.
 */
using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    [Serializable]
    public class ProductInfo
    {
        /// <summary>
        /// Raised only by SetMeta, never by the constructor or by direct writes to meta.
        /// </summary>
        public Action OnMetaChanged;

        public string id;
        public ProductType type;

        public string appleAppStoreId;
        public string googlePlayStoreId;

        /// <summary>
        /// Created empty here; the constructor and SetMeta overwrite its fields in place instead of
        /// replacing the object.
        /// </summary>
        public ProductInfoMeta meta = new ProductInfoMeta(string.Empty, string.Empty, string.Empty, 0);

        [Tooltip("This value will change on runtime according to purchase status of product")]
        public PurchaseStatus purchaseStatus;

        public ProductInfo(string id, ProductType type, string appleAppStoreId, string googlePlayStoreId, string title, string description, string currencyCode, float price, PurchaseStatus purchaseStatus)
        {
            this.id = id;
            this.type = type;
            this.appleAppStoreId = appleAppStoreId;
            this.googlePlayStoreId = googlePlayStoreId;
            this.purchaseStatus = purchaseStatus;
            this.meta.title = title;
            this.meta.price = price;
            this.meta.currencyCode = currencyCode;
            this.meta.description = description;
        }

        public void SetMeta(string title, string description, string currencyCode, float price)
        {
            this.meta.title = title;
            this.meta.price = price;
            this.meta.currencyCode = currencyCode;
            this.meta.description = description;

            if (OnMetaChanged != null)
                OnMetaChanged();
        }
    }
}
