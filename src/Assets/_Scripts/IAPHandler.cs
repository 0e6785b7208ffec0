/*
 * Shows the no-ads purchase button based on the store catalog's status for the "no_ads" product.
 * Both buttons start hidden. Store initialization and every purchase outcome re-read that status
 * through SetNoAdsButtonStatus, which also turns off banner and interstitial ads once the product
 * is purchased. Start moves a no-ads flag saved in an older format into the catalog and then
 * deletes the old data.
 */
using DalraVo.TransportLayer;
using UnityEngine;
using UnityEngine.UI;

public class IAPHandler : MonoBehaviour
{
    public Button NoAdsButton;
    public Button RestorePurchaseButton;

    private readonly string _noAdsId = "no_ads";
    private NoAdsBackwardCompatibility noAdsBackwardCompatibility = new NoAdsBackwardCompatibility();

    private void Awake()
    {
        // Both buttons stay hidden until the store reports its result.
        RestorePurchaseButton.gameObject.SetActive(false);
        NoAdsButton.gameObject.SetActive(false);
        TransportLayer.IAPStoreManager.StoreInitialized += Handle_StoreInitialized;
        TransportLayer.IAPStoreManager.StoreInitializeFailed += Handle_StoreInitializeFailed;
        TransportLayer.IAPStoreManager.PurchaseCompleted += Handle_PurchaseCompleted;
        TransportLayer.IAPStoreManager.PurchaseFailed += Handle_PurchaseFailed;
        TransportLayer.IAPStoreManager.PurchasePending += Handle_PurchasePending;

        NoAdsButton.onClick.AddListener(HandleNoAdsButton);
        RestorePurchaseButton.onClick.AddListener(HandleRestorePurchaseButton);
    }

    private void Start()
    {
        try
        {
            // Migration runs only if old data exists. Any exception is logged and skips the
            // remaining steps, so RemoveOldData is not reached and the migration is tried again on
            // the next start.
            if (noAdsBackwardCompatibility.ContainsOldIAP())
            {
                var status = noAdsBackwardCompatibility.GetNoAdsStatus();
                // The stored status is cast directly to PurchaseStatus.
                TransportLayer.Instance.IAPStoreCatalog.SetPurchaseStatus(_noAdsId, (PurchaseStatus) status);
                noAdsBackwardCompatibility.RemoveOldData();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    private void HandleRestorePurchaseButton()
    {
        TransportLayer.IAPStoreManager.RestorePurchase();
    }

    private void HandleNoAdsButton()
    {
        TransportLayer.IAPStoreManager.InitiatePurchase(_noAdsId);
    }

    private void Handle_StoreInitialized()
    {
        SetNoAdsButtonStatus();
    }

    private void Handle_StoreInitializeFailed()
    {
        NoAdsButton.gameObject.SetActive(false);
        RestorePurchaseButton.gameObject.SetActive(false);
    }

    private void Handle_PurchaseCompleted(string productId)
    {
        // Only a completed no_ads purchase refreshes the button, whereas failures and pending
        // events refresh it for any product id.
        if (productId.Equals(_noAdsId))
        {
            SetNoAdsButtonStatus();
        }
    }

    private void Handle_PurchaseFailed(string productId)
    {
        Debug.LogFormat("purchase failed : {0}", productId);
        SetNoAdsButtonStatus();
    }

    private void Handle_PurchasePending(string productId)
    {
        Debug.LogFormat("purchase pending : {0}", productId);
        SetNoAdsButtonStatus();
    }

    private void SetNoAdsButtonStatus()
    {
        var purchaseStatus = TransportLayer.Instance.IAPStoreCatalog.GetProductInfo(_noAdsId).purchaseStatus;

        // Purchased disables ads and hides the button. Pending hides it without disabling ads.
        // Invalid and any other status show it so the purchase can be started again.
        if (purchaseStatus == PurchaseStatus.Purchased)
        {
            TransportLayer.AdManager.DisableBanner();
            TransportLayer.AdManager.DisableInterstitial();
            NoAdsButton.gameObject.SetActive(false);
        }
        else if (purchaseStatus == PurchaseStatus.Pending)
        {
            NoAdsButton.gameObject.SetActive(false);
        }
        else if (purchaseStatus == PurchaseStatus.Invalid)
        {
            NoAdsButton.gameObject.SetActive(true);
        }
        else
        {
            NoAdsButton.gameObject.SetActive(true);
        }
    }
}
