namespace DalraVo.TransportLayer
{
    /// <summary>
    /// The receipt-validation server's verdict on a purchase.
    /// PENDING: no verdict yet (server or network trouble); the receipt is to be checked again later.
    /// </summary>
    public enum IAPServerValidationResult
    {
        VERIFIED,
        FAILED,
        PENDING
    }
}
