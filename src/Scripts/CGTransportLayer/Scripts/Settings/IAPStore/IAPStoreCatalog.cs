/*
 * Keeps the product list set up in the editor and stores the purchase status of its non-consumable
 * products between runs. Initialize must run first. It builds the save path under the persistent
 * data folder from a hex-encoded file name, then loads any saved statuses onto the matching
 * products. SetPurchaseStatus changes one product and rewrites the whole file. The file holds the
 * non-consumable ids and statuses as JSON, encrypted with a fixed key and written as one
 * length-prefixed string. Loading reverses these steps and keeps the asset values when the file is
 * missing or cannot be decrypted or parsed.
 */
using DalraVo.Security;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;

namespace DalraVo.TransportLayer
{
    [CreateAssetMenu(fileName = "CGIAPStoreCatalog", menuName = "DalraVo/TransportLayer/Create IAPStoreCatalog", order = 7)]
    public class IAPStoreCatalog : ScriptableObject
    {
        /// <summary>
        /// Lookups match on id and take the first match, so if two entries share an id, the later
        /// one can't be reached by id.
        /// </summary>
        public List<ProductInfo> productList;

        /// <summary>
        /// Set only by Initialize; both SavePurchases and LoadPurchases read it.
        /// </summary>
        string savePath;
        readonly string SecurityKey = "YOUR_IAP_CATALOG_SECURITY_KEY";
        /// <summary>
        /// The file name is derived from this text, so changing it makes earlier saves unreachable
        /// under the new name.
        /// </summary>
        string saveFileName = "PurcasedProducts";  // for everlasting save, it should not be change

        public void Initialize()
        {
            // The name becomes the hex of its bytes plus ".dat"; for example "AB" would become
            // "4142.dat".
            string fileName = HexStringEncode(saveFileName)+".dat";
            // The file sits in a DalraVo subfolder, which SavePurchases creates if it is missing.
            savePath = Path.Combine(Path.Combine(Application.persistentDataPath,"DalraVo"),fileName);

            // Saved statuses are applied over the statuses serialized in the asset.
            LoadPurchases();
        }

        public ProductInfo GetProductInfo(string productId)
        {
            // Returns null when no product has this id.
            return productList.Find(x => x.id == productId);
        }

        public void SetPurchaseStatus(string productId, PurchaseStatus purchaseStatus)
        {
            var productInfo = productList.Find(x => x.id == productId);

            // Unknown ids are ignored and nothing is written.
            if (productInfo != null)
            {
                productInfo.purchaseStatus = purchaseStatus;
                // Saves on every change, including consumables, but only non-consumable statuses
                // reach the file.
                SavePurchases();
            }
        }

        bool SavePurchases()
        {
            ProductPurchaseInfos infos = new ProductPurchaseInfos();

            foreach(var product in productList)
            {
                // Consumable statuses are never saved, so on the next load they keep whatever
                // value the asset holds.
                if (product.type == ProductType.NonConsumable)
                {
                    infos.productInfos.Add(new ProductPurchaseInfo(product.id, product.purchaseStatus));
                }
            }

            FileStream file = null;
            try
            {
                string dirPath = Path.GetDirectoryName(savePath);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                string infosJson = JsonUtility.ToJson(infos);
                // Uses the same fixed key that LoadPurchases uses to decrypt.
                string encryptedJson = DalraVoSecurity.EncryptStringAES(infosJson, SecurityKey);

                file = File.Open(savePath, FileMode.OpenOrCreate);
                BinaryWriter writer = new BinaryWriter(file);
                // BinaryWriter.Write(string) writes a length prefix followed by UTF-8 bytes, which
                // is the format that ReadString in LoadPurchases expects.
                writer.Write(encryptedJson);
                writer.Flush();

                // Closing the stream releases the file handle; if an exception comes first, the
                // catch block closes it instead.
                file.Close();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("IAPStoreCatalog - error while saving : {0}", e.Message);

                if (file != null)
                    file.Close();

                // Failures are only logged, and SetPurchaseStatus ignores the returned flag.
                return false;
            }
        }

        void LoadPurchases()
        {
            // With no save file, every product keeps its asset status.
            if (File.Exists(savePath))
            {
                ProductPurchaseInfos infos = null;
                FileStream file = null;
                try
                {
                    file = File.Open(savePath, FileMode.Open);
                    BinaryReader reader = new BinaryReader(file);

                    string encryptedJson = reader.ReadString();

                    // Decryption and parse errors are caught separately and logged as plain
                    // messages, leaving infos null so nothing is applied.
                    try
                    {
                        string decryptedJson = DalraVoSecurity.DecryptStringAES(encryptedJson, SecurityKey);
                        infos = JsonUtility.FromJson<ProductPurchaseInfos>(decryptedJson);
                    }
                    catch (Exception e)
                    {
                        Debug.LogFormat("IAPStoreCatalog - error while loading: {0}", e.Message);
                    }
                    file.Close();

                    if (infos != null)
                    {
                        foreach (var item in infos.productInfos)
                        {
                            // Saved ids that are no longer in the catalog are skipped.
                            var productInfo = productList.Find(x => x.id == item.id);

                            if (productInfo != null)
                            {
                                productInfo.purchaseStatus = item.purchaseStatus;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors from opening or reading the file end up here.
                    Debug.LogErrorFormat("IAPStoreCatalog - error while loading - open file : {0}", e.Message);

                    if (file != null)
                        file.Close();
                }
            }
            else
            {
                Debug.Log("IAPStoreCatalog - file couldn't find");
            }
        }

        /// <summary>
        /// BitConverter gives "41-42" for bytes 0x41 and 0x42; removing the dashes leaves uppercase
        /// hex "4142".
        /// </summary>
        string HexStringEncode(string plainText)
        {
            byte[] bytes = System.Text.Encoding.Default.GetBytes(plainText);
            string infoHex = BitConverter.ToString(bytes);
            infoHex = infoHex.Replace("-", string.Empty);
            return infoHex;
        }

        /// <summary>
        /// Wrapper object for the saved list, because JsonUtility serializes objects with fields
        /// rather than a bare list.
        /// </summary>
        [Serializable]
        class ProductPurchaseInfos
        {
            public List<ProductPurchaseInfo> productInfos;

            /// <summary>
            /// Starts with an empty list so SavePurchases can add entries directly.
            /// </summary>
            public ProductPurchaseInfos()
            {
                productInfos = new List<ProductPurchaseInfo>();
            }
        }

        /// <summary>
        /// One saved entry that pairs a product id with its status.
        /// </summary>
        [Serializable]
        class ProductPurchaseInfo
        {
            public string id;
            public PurchaseStatus purchaseStatus;

            public ProductPurchaseInfo(string id, PurchaseStatus purchaseStatus)
            {
                this.id = id;
                this.purchaseStatus = purchaseStatus;
            }
        }
    }
}
