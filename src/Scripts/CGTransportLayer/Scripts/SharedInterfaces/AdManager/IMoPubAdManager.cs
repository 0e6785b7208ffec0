/*
 * Lets the MoPub manager be switched on or off.
 */
namespace DalraVo.TransportLayer
{
    public interface IMoPubAdManager
    {
        void SetStatus(bool enabled);
    }
}
