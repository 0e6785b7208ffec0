using System;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Device and app information sent with each receipt to the validation server.
    /// </summary>
    [Serializable]
    public class IAPValidationMeta
    {
        public string device_id;
        public string platform;
        public string advertising_id;
        public string bundle_id;
        public int session;
        public string sdk_version;
        public string os_version;
        public string device_model;
        public string connection_type;
        public string app_version;
        public int build;
        public string unity_version;
        public long time;

        public IAPValidationMeta(string device_id, string platform, string advertising_id, string bundle_id, int session, string sdk_version,
            string os_version, string device_model, string connection_type, string app_version, int build, string unity_version, long time)
        {
            this.device_id = device_id;
            this.platform = platform;
            this.advertising_id = advertising_id;
            this.bundle_id = bundle_id;
            this.session = session;
            this.sdk_version = sdk_version;
            this.os_version = os_version;
            this.device_model = device_model;
            this.connection_type = connection_type;
            this.app_version = app_version;
            this.build = build;
            this.unity_version = unity_version;
            this.time = time;
        }

        public void SetValues(int session, string connection_type, long time)
        {
            this.session = session;
            this.connection_type = connection_type;
            this.time = time;
        }
    }
}
