using System;

namespace DalraVo.GDPRService
{
    /// <summary>
    /// Answer of the GDPR server: the compliancy check fills gdpr_compliant, the privacy policy and terms checks
    /// fill is_modified, hash and content.
    /// </summary>
    [Serializable]
    public class GDPRResponse
    {
        /// <summary>
        /// Field names must match the server's JSON keys. Keys missing from the answer keep their
        /// defaults.
        /// </summary>
        public int status;
        public GDPRResponseData data;
    }

    [Serializable]
    public class GDPRResponseData
    {
        /// <summary>
        /// A missing key reads as false.
        /// </summary>
        public bool gdpr_compliant;
        public bool is_modified;
        public string hash;
        public string content;
    }
}
