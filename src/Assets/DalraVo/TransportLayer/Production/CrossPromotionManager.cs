/*
 * Fetches one cross-promotion ad from a remote API, gets its image, hands it to listeners and
 * reports store clicks. Initialize must run first: it validates the key and secret, builds the
 * shared request and click payloads on a MonoBehaviour host that runs every coroutine, and asks
 * the platform for the advertising ID. RequestAd starts AdRequester, which waits for that ID and
 * for connectivity, then posts an AES-encrypted REQUEST action and decrypts the reply. On a "FILL"
 * status it loads the campaign image from a PlayerPrefs cache or downloads it, stores the outcome
 * in the static result and raises OnCrossPromotionLoaded; other outcomes raise
 * OnCrossPromotionFailed. ShowStorePage posts an encrypted CLICK action built from that result,
 * then opens the store URL.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using DalraVo.Security;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using DalraVo.TransportLayer;

namespace DalraVo.TransportLayer.Production
{
    /// <summary>
    /// Not a MonoBehaviour, so it cannot run coroutines itself; every coroutine is started and
    /// stopped on the container given to Initialize.
    /// </summary>
    public class CrossPromotionManager : ICrossPromotionManager
    {
        public readonly string SDK_VERSION = "1.1";
        /// <summary>
        /// Filled from the config in Initialize, where key and secret must each be exactly 32
        /// characters. The key completes the request URLs; the secret is the AES key for request
        /// and response payloads.
        /// </summary>
        private string API_KEY = string.Empty;
        private string API_SECRET = string.Empty;
        private const string ROOT_URL = "https://cross.promo-network.example";
        private const string API_URL = "https://cross.promo-network.example/api/v1";
        /// <summary>
        /// Both endpoint constants end in "api_key=", so appending API_KEY completes the query
        /// string.
        /// </summary>
        private const string REQUEST_URL = "https://cross.promo-network.example/api/v1/ad?api_key=";
        private const string ACTION_URL = "https://cross.promo-network.example/api/v1/action?api_key=";
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Static, so all instances share one ad. Null means no ad is ready: it is set only once an
        /// image texture exists, and is cleared whenever a new request starts.
        /// </summary>
        private static CrossPromotionResult result = null;
        private static Dictionary<string,string> headers = new Dictionary<string, string>();
        /// <summary>
        /// Refreshed through SetValues just before each REQUEST or CLICK payload is serialized, so
        /// session, connection type and timestamp match the moment of sending.
        /// </summary>
        private static CrossPromotionActionMeta commonMeta;
        private static CrossPromotionRequestAction requestAction;
        private static CrossPromotionClickAction clickAction;
        /// <summary>
        /// UnityWebRequest.timeout is in seconds, so each request and click call is abandoned after
        /// 5 seconds.
        /// </summary>
        private static int requestTimeout = 5;
        private static string runtimePlatform = null;
        /// <summary>
        /// Null means the advertising-ID callback has not run yet. AdRequester waits until it is
        /// non-null, and the callback turns a missing ID into an empty string so that wait can end.
        /// </summary>
        private static string advertisingId = null;

        public event Action<Texture2D> OnCrossPromotionLoaded;
        public event Action OnCrossPromotionFailed;

        /// <summary>
        /// With a result, the texture goes to OnCrossPromotionLoaded and the ad is marked shown,
        /// but only if someone is subscribed; with no subscriber, showed stays false. Without a
        /// result, OnCrossPromotionFailed is raised.
        /// </summary>
        private void CrossPromotionResult(){
            if (result != null){
                if(OnCrossPromotionLoaded != null){
                    result.showed = true;
                    OnCrossPromotionLoaded(result.texture);
                }
            } else {
                if (OnCrossPromotionFailed != null){
                    OnCrossPromotionFailed();
                }
            }
        }

        private Coroutine adRequester;
        private Coroutine imageLoader;
        private Coroutine clickSender;
        /// <summary>
        /// Set for the whole of SendClickRoutine so that repeated taps while a click is in flight
        /// are dropped instead of sending duplicate clicks.
        /// </summary>
        private bool clickSending = false;
        private CrossPromotionConfig config;
        private MonoBehaviour container;

        public void Initialize(MonoBehaviour container, CrossPromotionConfig config){
            this.config = config;
            this.container = container;
            advertisingId = null;
            headers.Add("Content-Type","application/json");
            runtimePlatform = Application.platform.ToString();
            runtimePlatform = RuntimePlatform.Android.ToString();
            result = null;
            API_KEY = config.API_KEY;
            API_SECRET = config.API_SECRET;
            // For example, a 31- or 33-character key throws here, before any payload or coroutine
            // is created.
            if (String.IsNullOrEmpty(API_KEY) || API_KEY.Length != 32) { throw new Exception("Crosspromo - Check your api key"); }
            if (String.IsNullOrEmpty(API_SECRET) || API_SECRET.Length != 32) { throw new Exception("Crosspromo - Check your api secret"); }
            // The timestamp captured here is only a starting value; SetValues overwrites it before
            // every send.
            commonMeta = new CrossPromotionActionMeta(SystemInfo.deviceUniqueIdentifier,runtimePlatform,string.Empty,Application.identifier,0,SDK_VERSION,SystemInfo.operatingSystem,SystemInfo.deviceModel,string.Empty,Application.version,config.BUILD,Application.unityVersion,GetUTCTimeAsMilliseconds());
            // The click starts with empty request, strategy and campaign identifiers;
            // SendClickRoutine copies the real ones from the loaded result before each send.
            clickAction = new CrossPromotionClickAction("CLICK",commonMeta,new CrossPromotionActionData(string.Empty,new CrossPromotionActionStrategy(string.Empty,string.Empty),new CrossPromotionActionCampaign(string.Empty,string.Empty)));
            requestAction = new CrossPromotionRequestAction("REQUEST",commonMeta,new CrossPromotionActionPlacement("CENTER_LEFT"));
            // RequestAdvertisingIdentifierAsync returns false where the platform cannot supply an
            // ID, so the handler is called directly with null; otherwise AdRequester would wait
            // forever.
            if(!Application.RequestAdvertisingIdentifierAsync(HandleAdvertisingIdentifierCallback)){ HandleAdvertisingIdentifierCallback(null,false,null); }
        }

        private void HandleAdvertisingIdentifierCallback (string advertisingID, bool trackingEnabled, string errorMsg)  
        {
            advertisingId = advertisingID;
            if(advertisingId == null){ advertisingId = string.Empty; }
            // Written into the shared meta, so every later REQUEST and CLICK carries the ID, or an
            // empty string if none was given.
            commonMeta.advertising_id = advertisingId;
        }

        public void RequestAd(int session) {
            // Cleared before the new fetch starts so that IsAdLoaded and ShowStorePage do not act
            // on the previous ad while the new one loads.
            result = null;
            StopAllCoroutines();
            adRequester = container.StartCoroutine(AdRequester(session,requestTimeout));
        }

        public bool IsAdLoaded(){
            return result != null;
        }

        public bool IsAdShowed(){
            return result != null && result.showed;
        }

        /// <summary>
        /// Has a side effect: it marks the ad as shown, just as the loaded event does, so
        /// IsAdShowed turns true after the first read.
        /// </summary>
        public Texture2D GetAdTexture(){
            if (result != null) {
                result.showed = true;
                return result.texture;
            }
            return null;
        }

        IEnumerator AdRequester(int session,int timeOut) {
            Log("Start cross ad fetch");
            // Suspends the fetch until the advertising-ID callback has run and the device has some
            // network, so a request made at startup may go out much later.
            while(advertisingId == null){ yield return new WaitUntil(() => advertisingId != null);}
            while(Application.internetReachability ==  NetworkReachability.NotReachable){ yield return new WaitUntil(() => Application.internetReachability != NetworkReachability.NotReachable);}
            result = null;
            commonMeta.SetValues(session,GetConnetionType(),GetUTCTimeAsMilliseconds());
            string json = JsonUtility.ToJson(requestAction);
            SetRequest(json);
            // The server expects a JSON wrapper whose "data" field holds the encrypted payload;
            // the ciphertext is inserted between the quotes as is.
            string jsonStr = "{\"data\":\""+DalraVoSecurity.EncryptStringAES(json,API_SECRET)+"\"}";
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(jsonStr);    
            UnityWebRequest request = new UnityWebRequest(REQUEST_URL+API_KEY, "POST");
            request.uploadHandler = new UploadHandlerRaw(bytes);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type","application/json");
            request.timeout = timeOut;
            Log("Request Url -> " + request.url);
            yield return request.SendWebRequest();
            // Only a 200 reply is decrypted. It uses the same wrapper, and only the status "FILL"
            // counts as an ad; any other status leaves result null.
            if(request.responseCode == 200){
                var responseParsed = false;
                CrossPromotionResponse body = null;
                string jsonDecrypted = string.Empty;
                try {
                    // Any exception here, such as a decryption failure, malformed JSON or a
                    // missing status, is logged and leaves responseParsed false. If body is still
                    // null, the code falls through to the failure event at the end.
                    jsonDecrypted = DalraVoSecurity.DecryptStringAES(JsonUtility.FromJson<Data>(request.downloadHandler.text).data,API_SECRET);
                    body =  JsonUtility.FromJson<CrossPromotionResponse>(jsonDecrypted);
                    responseParsed = body.status.Equals("FILL");
                } catch (Exception e) { SetResponseParseError(request.responseCode.ToString(),e.Message); }
                
                if(body != null){
                    if(responseParsed){
                        CrossPromotionFillResponse fillResponse = null;
                        try {
                            // The same decrypted text is parsed a second time into the richer fill
                            // type, which carries the campaign, project and strategy that the
                            // image download and click need.
                            fillResponse = JsonUtility.FromJson<CrossPromotionFillResponse>(jsonDecrypted);
                            SetResponse(request.responseCode.ToString(),JsonUtility.ToJson(fillResponse,true));
                        } catch (Exception e) { SetResponseParseError(request.responseCode.ToString(),e.Message); }
                        if(fillResponse != null){
                            // The fetch waits for the image coroutine. Only a non-null texture
                            // sets result and raises the loaded event from inside the callback; a
                            // null texture leaves result null so the final check reports failure.
                            yield return container.StartCoroutine(DownloadImageOrLoadFromCache(fillResponse.campaign.image_url, fillResponse.campaign.id,fillResponse.campaign.version, (texture) => {
                                if (texture != null){
                                    result = new CrossPromotionResult(fillResponse,texture,false);
                                    CrossPromotionResult();
                                }
                            }));
                        }
                    } else {
                        SetResponse(request.responseCode.ToString(),jsonDecrypted);
                        result = null;
                    }
                }
            } else {
                // Error replies are logged raw and not decrypted. Other non-200 codes log the
                // body, or the request error text when the body is empty.
                if(request.responseCode >= 400){
                    SetResponse(request.responseCode.ToString(),request.downloadHandler.text);
                    try {
                        CrossPromotionErrorResponse errorBody =  JsonUtility.FromJson<CrossPromotionErrorResponse>(request.downloadHandler.text);
                    } catch (Exception e) { SetResponseParseError(request.responseCode.ToString(),e.Message); }
                } else {
                    SetResponse(request.responseCode.ToString(),!string.IsNullOrEmpty(request.downloadHandler.text) ? request.downloadHandler.text : request.error);
                }
            }
            request.Dispose();
            // Single failure exit: every path that ends without a result raises
            // OnCrossPromotionFailed once here. The success path has already raised the loaded
            // event inside the image callback.
            if(result == null){ CrossPromotionResult(); }
        }

        IEnumerator DownloadImageOrLoadFromCache(string url, string campaingId, string campaignVersion , Action<Texture2D> callback)
        {
            Texture2D textureDownloaded = new Texture2D(2,2);
            // The cache key joins campaign id, image file name and version; for example, id "c1",
            // URL ".../banner.png" and version "3" give "c1-banner-3". A new campaign version
            // therefore misses the cache and downloads again.
            string savedItemName = string.Format("{0}-{1}-{2}",campaingId,Path.GetFileNameWithoutExtension(url),campaignVersion);
            
            if(PlayerPrefs.HasKey(savedItemName)){
               // A cached image is stored in PlayerPrefs as a Base64 PNG; LoadImage decodes it
               // into the 2x2 placeholder texture and resizes it.
               textureDownloaded.LoadImage(Convert.FromBase64String(PlayerPrefs.GetString(savedItemName)));
               while(textureDownloaded == null){ yield return 0; }
               callback(textureDownloaded);
               yield break;
            } 
            
            UnityWebRequest www = null;
            try {
                // GetTexture can throw on a malformed URL; www then stays null and the callback
                // receives null.
                www =  UnityWebRequestTexture.GetTexture(url);
            } catch (Exception e) { Debug.LogFormat("cross - request texture error - {0}", e.Message); }
            
            if(www != null){
                yield return www.SendWebRequest();
                if (string.IsNullOrEmpty(www.error)){
                    // The placeholder is destroyed because the download handler supplies its own
                    // texture object.
                    UnityEngine.Object.Destroy(textureDownloaded);
                    textureDownloaded = DownloadHandlerTexture.GetContent(www);
                    if(textureDownloaded != null){
                        // Re-encoded as PNG and Base64 so the next request for the same campaign
                        // version can skip the network.
                        PlayerPrefs.SetString(savedItemName,Convert.ToBase64String(textureDownloaded.EncodeToPNG()));
                        callback(textureDownloaded);
                    } else {
                        Debug.Log("cross - request texture error - texture is null");
                        callback(null);
                    }
                }
                else {
                    Debug.LogFormat("cross - request texture error - {0}", www.error);
                    callback(null);
                }
                www.Dispose();
            } else {
                callback(null);
            }
        }

        public void ShowStorePage(int session){
            // Without a loaded ad there is no store URL, so the call does nothing.
            if(result != null){
                container.StartCoroutine (SendClickRoutine(result.response.project.store_url,session,requestTimeout));
            }
        }

        IEnumerator SendClickRoutine(string url, int session, int timeOut) {
            if(clickSending){ yield break; }
            clickSending = true;
            bool hasErrors = false;

            //REFRESH INFO// Fail Safe
            try {
                // Any missing nested field in the result, including a result cleared by a new
                // RequestAd, throws here. That sets hasErrors, so neither the click request nor
                // the store is opened.
                commonMeta.SetValues(session,GetConnetionType(),GetUTCTimeAsMilliseconds());
                clickAction.data.req_id = CrossPromotionManager.result.response.req_id;
                clickAction.data.campaign.SetData(CrossPromotionManager.result.response.campaign.id,CrossPromotionManager.result.response.campaign.version);
                clickAction.data.strategy.SetData(CrossPromotionManager.result.response.strategy.id,CrossPromotionManager.result.response.strategy.version);
                hasErrors = false;
            } catch (Exception e) {
                hasErrors = true;
                Log("Send click error -> " + e.Message);
            }

            if(!hasErrors){
                string json = JsonUtility.ToJson(clickAction,true);
                SetRequest(json);
                string jsonStr = "{\"data\":\"" + DalraVoSecurity.EncryptStringAES(json,API_SECRET) + "\"}";
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(jsonStr);  
                UnityWebRequest request = new UnityWebRequest(ACTION_URL+API_KEY, "POST");
                request.uploadHandler = new UploadHandlerRaw(bytes);
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type","application/json");
                request.timeout = timeOut;
                yield return request.SendWebRequest();
                // The click reply is decrypted only so it can be logged; whatever it says, the
                // store still opens below.
                if(request.responseCode == 200){
                    try {
                        CrossPromotionResponse body =  JsonUtility.FromJson<CrossPromotionResponse>(DalraVoSecurity.DecryptStringAES(JsonUtility.FromJson<Data>(request.downloadHandler.text).data,API_SECRET));
                        SetResponse(request.responseCode.ToString(),DalraVoSecurity.DecryptStringAES(JsonUtility.FromJson<Data>(request.downloadHandler.text).data,API_SECRET));
                    } catch (Exception e) { SetResponseParseError(request.responseCode.ToString(),e.Message); }
                } else {
                    SetResponse(request.responseCode.ToString(),!string.IsNullOrEmpty(request.downloadHandler.text) ? request.downloadHandler.text : request.error);
                }
                request.Dispose();

                Log (string.Format("Ad Url -> <color=cyan>cross-app-url : {0}</color>", url));
                // The store opens only after the click request finishes or times out, so the click
                // is sent before the player leaves the app.
                if(url != null){ TransportLayer.NativeStore.OpenStore(url); }
            }
            // Reset on both the error and the success path so that later clicks can be sent.
            clickSending = false;
        }

        /// <summary>
        /// Turns Unity's reachability into the connection strings sent in the meta; any unlisted
        /// value falls back to "none".
        /// </summary>
        private string GetConnetionType(){
                switch (Application.internetReachability){
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    return "carrier";
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    return "wifi";
                case NetworkReachability.NotReachable:
                    return "none";
                default:
                    return "none";
        }}

        private long GetUTCTimeAsMilliseconds(){
            // Milliseconds since the Unix epoch in UTC; for example, one second past the epoch
            // gives 1000.
            return (long) (DateTime.Now.ToUniversalTime() - UnixEpoch).TotalMilliseconds;
        }

        /// <summary>
        /// Stops only the fetch-side coroutines; a click already in progress keeps running.
        /// </summary>
        private void StopAllCoroutines(){
            StopCoroutine(adRequester);
            StopCoroutine(imageLoader);
        }

        private void StopCoroutine(Coroutine coroutine){
            // Coroutines that were never started are null and are skipped.
            if(coroutine != null){
                container.StopCoroutine(coroutine);
                coroutine = null;
            }
        }

        private void SetRequest(string request){
        }

        private void SetResponse(string statusCode, string result){
        }

        private void SetResponseParseError(string statusCode,string error){
            Log(string.Format("Response parse error -> statusCode : {0} \n error : {1}",statusCode,error));
        }

        private void SetAdvertisementId(string id){
            Log(string.Format("Advertising id -> {0}",id));
        }

        private void Log(string log){
        }
    }
}
