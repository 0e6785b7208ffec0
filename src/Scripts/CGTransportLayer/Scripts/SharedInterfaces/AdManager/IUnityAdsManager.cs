/*
 * Lets the UnityAds manager be switched on or off.
 */
namespace DalraVo.TransportLayer
{
    public interface IUnityAdsManager
    {
        void SetStatus(bool enabled);
    }
}
