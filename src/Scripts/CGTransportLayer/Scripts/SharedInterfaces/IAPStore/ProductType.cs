namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Kind of a catalog product; same values as UnityEngine.Purchasing.ProductType.
    /// </summary>
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}
