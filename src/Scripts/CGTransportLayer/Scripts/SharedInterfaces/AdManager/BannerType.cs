/*
 * Banner sizes; Size320x50 is the only one defined.
 */
namespace DalraVo.TransportLayer
{
    public enum BannerType
    {
        Size320x50
    }
}
