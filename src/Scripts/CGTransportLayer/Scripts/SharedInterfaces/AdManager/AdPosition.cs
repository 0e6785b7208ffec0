namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Banner position; same order as MoPubBase.AdPosition, which it is cast to.
    /// </summary>
    public enum AdPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        Centered,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
}
