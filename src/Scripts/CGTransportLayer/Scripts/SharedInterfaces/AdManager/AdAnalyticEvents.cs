namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Names of the analytic events the ad managers send (request results, show starts and show results).
    /// </summary>
    public enum AdAnalyticEvents
    {
        AD_BANNER_REQ,
        AD_INT_REQ,
        AD_INT_START,
        AD_INT_SHOW,
        AD_REW_REQ,
        AD_REW_START,
        AD_REW_SHOW
    }
}
