/*
 * Editor asset with the build number and request timeout that Start passes to IAPStoreManager.
 */
using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    [Serializable]
    public class IAPServerValidatorSettings : ScriptableObject
    {
        public readonly string securityKey = "YOUR_IAP_VALIDATOR_SECURITY_KEY";
        public int buildNumber;
        public int requestTimeOut;
    }
}
