namespace DalraVo.TransportLayer
{
    /// <summary>
    /// The app rating prompt; holds the store ids from its config.
    /// </summary>
    public class RatingSystem
    {
        readonly RatingSystemConfig config;

        public RatingSystem(RatingSystemConfig config)
        {
            this.config = config;
        }
    }
}
