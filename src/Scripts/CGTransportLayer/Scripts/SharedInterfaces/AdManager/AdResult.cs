namespace DalraVo.TransportLayer
{
    /// <summary>
    /// How an ad show ended. Rewarded videos pay their reward only on REWARD.
    /// </summary>
    public enum AdResult
    {
        NONE,
        ERROR,
        CLOSE,
        REWARD
    }
}
