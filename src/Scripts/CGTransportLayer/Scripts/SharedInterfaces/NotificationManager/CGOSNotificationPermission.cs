/*
 * States of the operating system's notification permission.
 */
namespace DalraVo.TransportLayer
{
    public enum CGOSNotificationPermission
    {
        NotDetermined,
        Denied,
        Authorized
    }
}
