/*
 * Carries five strings that the constructor copies into public fields as given, nulls included. It
 * is marked Serializable with public fields so Unity's serializers can write it by field name, and
 * consent is text rather than a bool.
 */
using System;

namespace DalraVo.GDPRService
{
    /// <summary>
    /// Body of the consent, data request and data deletion requests.
    /// </summary>
    [Serializable]
    public class GDPRRequest
    {
        public string advertising_id;
        public string platform;
        public string version;
        public string email;
        public string consent;

        public GDPRRequest(string advertising_id, string platform, string version, string email, string consent)
        {
            this.advertising_id = advertising_id;
            this.platform = platform;
            this.version = version;
            this.email = email;
            this.consent = consent;
        }
    }
}
