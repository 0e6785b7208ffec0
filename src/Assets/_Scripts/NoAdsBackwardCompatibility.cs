using DalraVo.TransportLayer;
using UnityEngine;

/// <summary>
/// The no-ads key that earlier versions of the game kept in PlayerPrefs: IAPHandler removes it once. A key in
/// PlayerPrefs is no purchase: an earlier purchase comes back only through the store and the receipt server.
/// </summary>
public class NoAdsBackwardCompatibility
{
    // Key of the earlier version: 1 once the no-ads purchase went through
    private const string OldNoAdsKey = "NoAds";

    public bool ContainsOldIAP()
    {
        return PlayerPrefs.HasKey(OldNoAdsKey);
    }

    /// <summary>
    /// The old key as a PurchaseStatus value: never a purchase, whatever it says.
    /// </summary>
    public int GetNoAdsStatus()
    {
        return (int)PurchaseStatus.NotPurchased;
    }

    public void RemoveOldData()
    {
        PlayerPrefs.DeleteKey(OldNoAdsKey);
    }
}
