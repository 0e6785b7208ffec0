namespace DalraVo.TransportLayer
{
    public enum InstagramShareType
    {
        /// <summary>
        /// The system's share sheet, with Instagram among the apps.
        /// </summary>
        CHOOSER
    }
}
