namespace DalraVo.TransportLayer
{
    /// <summary>
    /// The app rating prompt, made from its config.
    /// </summary>
    public class RatingSystem
    {
        public RatingSystem(RatingSystemConfig config)
        {
        }
    }
}
