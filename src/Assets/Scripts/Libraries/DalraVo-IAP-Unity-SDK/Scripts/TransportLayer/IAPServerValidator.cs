using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;

namespace DalraVo.TransportLayer
{
    public class IAPServerValidator
    {
        IAPServerValidatorSettings validatorSettings;

        private const String SDK_VERSION = "1.0";

        private readonly string ROOT_URL = "https://receipts.example/api/v1";

        IAPValidationMeta validationMeta;
        String advertisingId;
        String runtimePlatform;
        String securityKey;
        Dictionary<string, string> headers = new Dictionary<string, string>();

        private int requestTimeout = 5;

        readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public IAPServerValidator()
        {
        }

        public void Initialize(IAPServerValidatorSettings validatorSettings)
        {
            this.validatorSettings = validatorSettings;
            advertisingId = null;
            headers.Add("Content-Type", "application/json");
            runtimePlatform = Application.platform.ToString();

#if UNITY_ANDROID
            runtimePlatform = RuntimePlatform.Android.ToString();
#endif

            securityKey = this.validatorSettings.securityKey;
            requestTimeout = this.validatorSettings.requestTimeOut;

            validationMeta = new IAPValidationMeta(SystemInfo.deviceUniqueIdentifier, runtimePlatform, String.Empty, Application.identifier, 0, SDK_VERSION, SystemInfo.operatingSystem, SystemInfo.deviceModel, String.Empty, Application.version, this.validatorSettings.buildNumber, Application.unityVersion, GetUTCTimeAsMilliseconds());

            Application.RequestAdvertisingIdentifierAsync(HandleAdvertisingIdentifierCallback);
        }

        internal IEnumerator ValidateReceiptOnServer(Product product, Action<IAPServerValidationResult, Product> resultCallback)
        {
            yield return new WaitUntil(() => advertisingId != null);
            yield return new WaitUntil(() => Application.internetReachability != NetworkReachability.NotReachable);

            validationMeta.SetValues(SessionCounter.SessionCount, GetConnetionType(), GetUTCTimeAsMilliseconds());

            var requestBody = JsonUtility.ToJson(new ValidationRequestData(validationMeta, product.receipt));

            var requestBodyString = "{\"data\":\"" + DalraVo.Security.DalraVoSecurity.EncryptStringAES(requestBody, securityKey) + "\"}";

            var bodyRaw = Encoding.UTF8.GetBytes(requestBodyString);
            var webRequest = new UnityWebRequest(ROOT_URL + "/validation/receipt", "POST");
            webRequest.uploadHandler = new UploadHandlerRaw(bodyRaw);
            webRequest.downloadHandler = new DownloadHandlerBuffer();
            webRequest.SetRequestHeader("Content-Type", "application/json");
            webRequest.timeout = this.requestTimeout;

            yield return webRequest.SendWebRequest();

            if (webRequest.responseCode == ValidationResponseCode.SUCCESS)
            {
                try
                {
                    ValidateResponseData responseData = JsonUtility.FromJson<ValidateResponseData>(webRequest.downloadHandler.text);

                    if (responseData.state == 0)
                    {
                        resultCallback(IAPServerValidationResult.VERIFIED, product);
                    }
                }
                catch (Exception)
                {
                    resultCallback(IAPServerValidationResult.PENDING, product);
                }
            }
            else if (webRequest.responseCode == ValidationResponseCode.SYSTEM_ERROR)
            {
                resultCallback(IAPServerValidationResult.PENDING, product);
            }
            else
            {
                try
                {
                    ValidateResponseData responseData = JsonUtility.FromJson<ValidateResponseData>(webRequest.downloadHandler.text);

                    if (responseData.status == ValidationResponseCode.INTERNAL_SERVER_ERROR)
                    {
                        resultCallback(IAPServerValidationResult.PENDING, product);
                    }
                    else if (responseData.status == ValidationResponseCode.PRODUCT_MISMATCH_ERROR ||
                        responseData.status == ValidationResponseCode.TOKEN_NOT_FOUND_ERROR)
                    {
                        resultCallback(IAPServerValidationResult.FAILED, product);
                    }
                    else if (responseData.status == ValidationResponseCode.INVALID_TOKEN_ERROR)
                    {
                        resultCallback(IAPServerValidationResult.PENDING, product);
                    }
                    else if (responseData.status == ValidationResponseCode.TIMEOUT)
                    {
                        resultCallback(IAPServerValidationResult.PENDING, product);
                    }
                    else if (responseData.status == ValidationResponseCode.CONFIG_NOT_FOUND)
                    {
                        resultCallback(IAPServerValidationResult.PENDING, product);
                    }
                    else
                    {
                        resultCallback(IAPServerValidationResult.PENDING, product);
                    }
                }
                catch (Exception)
                {
                    resultCallback(IAPServerValidationResult.PENDING, product);
                }

            }

        }

        private void HandleAdvertisingIdentifierCallback(string advertisingID, bool trackingEnabled, string errorMsg)
        {
            advertisingId = advertisingID;

            if (advertisingId == null)
            {
                advertisingId = string.Empty;
            }

            validationMeta.advertising_id = advertisingId;
        }

        //Returns the current UTC time as the total milliseconds from the unix epoch. 
        //So date 1.1.1970 will return 0
        private long GetUTCTimeAsMilliseconds()
        {
            var utcTime = DateTime.Now;
            return (long)utcTime.ToUniversalTime().Subtract(UnixEpoch).TotalMilliseconds;
        }

        private string GetConnetionType()
        {
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    return "carrier";
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    return "wifi";
                case NetworkReachability.NotReachable:
                    return "none";
                default:
                    return "none";
            }
        }

        internal IEnumerator ValidateReceiptTest(string receipt, string bundleId)
        {
            Debug.Log("Checking adid");
            yield return new WaitUntil(() => advertisingId != null);
            Debug.Log("Checking connection");
            yield return new WaitUntil(() => Application.internetReachability != NetworkReachability.NotReachable);

            Debug.Log("Validate Receipt On Server");

            validationMeta.SetValues(SessionCounter.SessionCount, GetConnetionType(), GetUTCTimeAsMilliseconds());
            validationMeta.bundle_id = bundleId;

            var requestBody = JsonUtility.ToJson(new ValidationRequestData(validationMeta, receipt), true);

            Debug.Log(requestBody);


            var requestBodyString = "{\"data\":\"" + DalraVo.Security.DalraVoSecurity.EncryptStringAES(requestBody, securityKey) + "\"}";



            var bodyRaw = Encoding.UTF8.GetBytes(requestBodyString);
            var webRequest = new UnityWebRequest(ROOT_URL + "/validation/receipt", "POST");
            webRequest.uploadHandler = new UploadHandlerRaw(bodyRaw);
            webRequest.downloadHandler = new DownloadHandlerBuffer();
            webRequest.SetRequestHeader("Content-Type", "application/json");
            webRequest.timeout = this.requestTimeout;

            yield return webRequest.SendWebRequest();
            

            Debug.Log(string.Format("response code : {0}", webRequest.responseCode));
            Debug.Log(string.Format("response : {0}", webRequest.downloadHandler.text));

            if (webRequest.responseCode == ValidationResponseCode.SUCCESS)
            {
                Debug.Log(string.Format("success : {0}", webRequest.downloadHandler.text));
            }
            else if (webRequest.responseCode == ValidationResponseCode.SYSTEM_ERROR)
            {
                Debug.Log(string.Format("system error : {0}", webRequest.error));
            }
            else
            {
                try
                {
                    ValidateResponseData responseData = JsonUtility.FromJson<ValidateResponseData>(webRequest.downloadHandler.text);

                    if (responseData.status == ValidationResponseCode.INTERNAL_SERVER_ERROR)
                    {
                        Debug.Log(string.Format("internal server : {0}", webRequest.downloadHandler.text));
                    }
                    else if (responseData.status == ValidationResponseCode.PRODUCT_MISMATCH_ERROR ||
                        responseData.status == ValidationResponseCode.TOKEN_NOT_FOUND_ERROR)
                    {
                        Debug.Log(string.Format("not valid : {0}", webRequest.downloadHandler.text));
                    }
                    else if (responseData.status == ValidationResponseCode.INVALID_TOKEN_ERROR)
                    {
                        Debug.Log(string.Format("invalid token : {0}", webRequest.downloadHandler.text));
                    }
                    else if (responseData.status == ValidationResponseCode.TIMEOUT)
                    {
                        Debug.Log(string.Format("timeout : {0}", webRequest.downloadHandler.text));
                    }
                    else if (responseData.status == ValidationResponseCode.CONFIG_NOT_FOUND)
                    {
                        Debug.Log(string.Format("config not found : {0}", webRequest.downloadHandler.text));
                    }
                    else
                    {
                        Debug.Log(string.Format("unknown : {0}", webRequest.downloadHandler.text));
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                    Debug.Log(string.Format("unknown response : {0}", ex));
                }
            }

        }

    }
}
