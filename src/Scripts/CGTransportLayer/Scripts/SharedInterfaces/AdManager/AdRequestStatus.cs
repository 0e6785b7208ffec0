/*
 * Request state of one ad unit, as kept in AdRequestData; NONE is 0, the default.
 */
namespace DalraVo.TransportLayer
{
    public enum AdRequestStatus
    {
        NONE,
        REQUESTING,
        FILLED,
        NO_FILL,
        ERROR
    }
}
