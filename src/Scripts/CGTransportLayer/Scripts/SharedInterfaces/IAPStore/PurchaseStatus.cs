namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Purchase state of a catalog product, saved with the catalog.
    /// Pending: paid, but the receipt is not verified yet. Invalid: the receipt was refused.
    /// </summary>
    public enum PurchaseStatus
    {
        NotPurchased,
        Purchased,
        Pending,
        Invalid
    }
}
