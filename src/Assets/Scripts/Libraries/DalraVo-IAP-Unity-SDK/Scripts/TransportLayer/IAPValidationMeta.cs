using System;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Device and app information sent with each receipt to the validation server: the same fields that go with a
    /// cross promotion action.
    /// </summary>
    [Serializable]
    public class IAPValidationMeta : CrossPromotionActionMeta
    {
        public IAPValidationMeta(string device_id, string platform, string advertising_id, string bundle_id, int session, string sdk_version,
            string os_version, string device_model, string connection_type, string app_version, int build, string unity_version, long time)
            : base(device_id, platform, advertising_id, bundle_id, session, sdk_version, os_version, device_model, connection_type, app_version, build, unity_version, time)
        {
        }
    }
}
