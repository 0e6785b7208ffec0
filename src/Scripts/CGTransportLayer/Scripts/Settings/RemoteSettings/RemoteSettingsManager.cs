/*
 * Turns an encrypted remote settings string into RemoteSettingsData and copies its ad values into
 * the AdManagerParametersConfig held by TransportLayer. Assigning EncryptedString decrypts the
 * string with a fixed key, parses the JSON and then calls LoadVariables. If decryption or parsing
 * throws, the previous data is kept, or a default object is created when there is none. In that
 * case LoadVariables is not called, so the config keeps its earlier values.
 */
using DalraVo.Security;
using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public class RemoteSettingsManager
    {
        public string EncryptedString
        {
            set
            {
                string decryptedString = string.Empty;

                try
                {
                    decryptedString = DalraVoSecurity.DecryptStringAES(value, securityKey);
                }
                catch (Exception)
                {
                    if(RemoteSettingsData == null)
                    {
                        RemoteSettingsData = new RemoteSettingsData();                        
                    }

                    return;
                }

                try
                {
                    RemoteSettingsData = JsonUtility.FromJson<RemoteSettingsData>(decryptedString);
                }
                catch (Exception)
                {
                    if (RemoteSettingsData == null)
                    {
                        RemoteSettingsData = new RemoteSettingsData();
                    }

                    return;
                }

                // Reached only when both decryption and parsing succeed.
                LoadVariables();
            }
        }

        
        /// <summary>
        /// Null until EncryptedString is first assigned.
        /// </summary>
        public RemoteSettingsData RemoteSettingsData;

        readonly string securityKey = "YOUR_REMOTE_SETTINGS_SECURITY_KEY";

        /// <summary>
        /// Needs TransportLayer.Instance and RemoteSettingsData to be set. On iPhone it takes the
        /// iOS flags; on every other platform, the editor included, it takes the Android flags.
        /// </summary>
        public void LoadVariables()
        {
            TransportLayer.Instance.AdManagerParametersConfig.interstitialRequestWaitIntervals = RemoteSettingsData.adManager.interstitialRequestWaitIntervals;
            TransportLayer.Instance.AdManagerParametersConfig.rewardedRequestWaitIntervals = RemoteSettingsData.adManager.rewardedRequestWaitIntervals;

            TransportLayer.Instance.AdManagerParametersConfig.unityAdsEnabled = Application.platform == RuntimePlatform.IPhonePlayer ? RemoteSettingsData.adManager.unityAdsEnabledForIOS : RemoteSettingsData.adManager.unityAdsEnabledForAndroid;
            TransportLayer.Instance.AdManagerParametersConfig.mopubEnabled = Application.platform == RuntimePlatform.IPhonePlayer ? RemoteSettingsData.adManager.mopubEnabledForIOS : RemoteSettingsData.adManager.mopubEnabledForAndroid;
        }
    }
}
