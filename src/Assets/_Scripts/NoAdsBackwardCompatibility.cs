using DalraVo.TransportLayer;
using UnityEngine;

/// <summary>
/// Reads the no-ads purchase that earlier versions of the game kept in PlayerPrefs, so that IAPHandler can move it
/// to the IAP catalog once and then remove it.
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
    /// The old purchase as a PurchaseStatus value.
    /// </summary>
    public int GetNoAdsStatus()
    {
        if (PlayerPrefs.GetInt(OldNoAdsKey, 0) == 1)
            return (int)PurchaseStatus.Purchased;

        return (int)PurchaseStatus.NotPurchased;
    }

    public void RemoveOldData()
    {
        PlayerPrefs.DeleteKey(OldNoAdsKey);
    }
}
