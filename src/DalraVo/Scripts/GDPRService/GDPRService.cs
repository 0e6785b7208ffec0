using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

namespace DalraVo.GDPRService {

    /// <summary>
    /// Singleton that keeps GDPR state in PlayerPrefs, asks the server for compliancy and for
    /// policy and terms versions, shows the dialogs, and reports through static events. Stored
    /// values are COMPLIANT 0/1, TERMS_ACCEPTENCE 0/1, PRIVACY_CONSENT -1 (ask again), 0 or 1, and
    /// PRIVACY_CONSENT_SENT 0 (not yet acknowledged) or 1.
    /// </summary>
    public class GDPRService : MonoBehaviour {

        /*************************
        * ANALYTICS CONFIGURATION
        **************************/

        //This event will be sent when the settings dialog is opened
        private static string Event_DialogSettings = "UI_Dialog_Settings";

        //This event will be sent when the delete data dialog is shown
        private static string Event_DialogDeleteData = "UI_Dialog_DeleteData";

        //This event will be sent when the request data dialog is shown
        private static string Event_DialogRequestData = "UI_Dialog_RequestData";

        //This event will be sent when the change consent dialog is shown
        private static string Event_DialogChangeConsent = "UI_Dialog_ChangeConsent";

        //This event will be sent when the terms dialog is opened
        private static string Event_DialogTerms = "UI_Dialog_Terms";

        //This event will be sent when the privacy policy dialog is opened
        private static string Event_DialogPolicy = "UI_Dialog_Policy";

        //This event will be sent when an error dialog is shown
        private static string Event_DialogError = "UI_Dialog_Error";

        //This event will be sent when the privacy policy or the terms modified state is checked
        private static string Event_Update_Policy = "Update_Policy";
        private static string Event_Update_Terms = "Update_Terms";

        //This will be sent when the client checks if the user is compliant with 
        //regards to the GDPR
        private static string Event_Update_Compliancy = "Update_Compliancy";

        //This event depends on the api server response. 
        //If the value of privacy policy hash from server is different the event will be sent
        //If the value of terms hash from server is different the event will be sent.
        private static string Event_Terms_Updated = "Terms_Updated";

        //This event depends on the terms accepted value and the api server response
        //If the terms are updated and the user had previously accepted the terms, 
        //the user will be asked to accept the terms once again and the event will be sent.
        private static string Event_TermsAccepted = "Terms_Accepted";
        private static string Event_Policy_Updated = "Policy_Updated";

        //This value will depend on the consent given by the user.
        private static string Event_ConsentGiven = "Consent_Given";
        private static string Event_ConsentNotGiven = "Consent_NotGiven";
        private static string Event_ConsentChange_Given = "ConsentChange_Given";
        private static string Event_ConsentChange_NotGiven = "ConsentChange_NotGiven";

        //These events depend on the response from the server
        private static string Event_Compliancy_Compliant = "Compliancy_Compliant";
        private static string Event_Compliancy_NotCompliant = "Compliancy_NotCompliant";
        private static string Event_Compliancy_Changed = "Compliancy_Changed";

        //This will tell if we get the ADID with regards to the user information
        private static string Event_ADID_NA = "ADID_NA";
        private static string Event_ADID_Changed = "ADID_Changed";

        /*************************
        * EVENT HANDLERS
        **************************/
        public delegate void AcceptenceEvent(bool accepted);
        /// <summary>
        /// Static events outlive this component and scene loads, so subscribers have to remove
        /// themselves.
        /// </summary>
        public static event AcceptenceEvent OnConsentChanged;
        public static event AcceptenceEvent OnTermsAcceptanceChanged;
        public static event AcceptenceEvent OnUserCompliancyChanged;
        public static event AcceptenceEvent OnUserBlockChanged;

        public delegate void AnalyticsEvent(string eventString);
        public static event AnalyticsEvent OnAnalyticsEvent;

        public delegate void Callback();
        public static event Callback OnUpdateDone;
        public static event Callback OnDeleteRequest;

        /*************************
         * GDPRSERVICE VARIABLES
         *************************/

        //SINGLETON INSTANCE
        private static GDPRService instance;

        //Users privacy policy will be set to this hash
        [SerializeField]
        private string privacyPolicyHash;

        //Stored terms read on the GDPR server
        [SerializeField]
        private TextAsset termsOfUse;

        //Stored privacy policy read on the GDPR server
        [SerializeField]
        private TextAsset privacyPolicy;

        //Content explaining data collection
        [SerializeField]
        private TextAsset consentInformation;

        //Shared prefs keys
        private const string COMPLIANT = "GDPR_COMPLAINT";
        private const string TERMS_ACCEPTENCE = "GDPR_TERMS_ACCEPTED";
        private const string TERMS_CONTENT = "GDPR_TERMS_CONTENT";
        private const string TERMS_HASH = "GDPR_HASH_TERMS";
        private const string PRIVACY_CONSENT = "GDPR_PRIVACY_CONSENT";
        private const string PRIVACY_CONTENT = "GDPR_PRIVACY_CONTENT";
        private const string PRIVACY_HASH = "GDPR_HASH_PRVICAY";
        private const string PRIVACY_CONSENT_SENT = "GDPR_PRIVACY_CONSENT_SENT";
        private const string LAST_UPDATE = "GDPR_LASTUPDATE";
        private const string AID = "GDPR_ADID";

        //URLS
        private const string ROOT_URL = "https://gdpr.studio.example";
        private const string API_URL = "https://gdpr.studio.example/v1";
        private const string COMPLIANCY_URL = "https://gdpr.studio.example/v1?api_key=";
        private const string PRIVACY_URL = "https://gdpr.studio.example/v1/privacy?api_key=";
        private const string TERMS_URL = "https://gdpr.studio.example/v1/terms?api_key=";
        private const string CONSENT_URL = "https://gdpr.studio.example/v1/consent?api_key=";
        private const string INFO_URL = "https://gdpr.studio.example/v1/info?api_key=";

        //KEYS
        private string API_KEY;

        //CALculate utc time as milliseconds
        private static readonly System.DateTime UnixEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

        //WEB REQUEST TIMOUTS
        private int compliancyTimeout;
        private int updateTimeout;
        private int minimumTimeout;

        //IF THE WEB REQUEST FAILED
        private bool compliancyCheckFailed = false;

        //THE USERS AD IDENTIFIER
        private string advertisingId;

        //IF A SEND REQUEST IS ACTIVE
        private bool sendingConsent = false;

        /*************************
         * DIALOG VARIABLES
         *************************/

        //DIALOG FOR GENERAL INFORMATION DIALOGS
        [SerializeField]
        private SimpleDialog dialog;

        //SMALL DIALOG FOR INFORMATION DIALOGS
        [SerializeField]
        private SimpleDialog smallDialog;

        //THE SETTINGS DIALOG CONTAINS THE CONSENT INFORMATION AND PRIVACY POLICY
        [SerializeField]
        private MultiTabDialog settingsDialog;

        //THIS DIALOG APPEARS WHEN THERE IS A REQUEST TO SEE OR TO DELETE DATA
        [SerializeField]
        private FormDialog dataRequestDialog;

        //THIS DIALOG IS FOR TOGGLING CONSENT
        [SerializeField]
        private ToggleDialog toggleDialog;

        //THIS DIALOG ADDS A LOADING OVERLAY
        [SerializeField]
        private RectTransform loadingOverlay;

        [SerializeField]
        private GDPRConfig gdprConfig;

        /// <summary>
        /// Write-only. It does nothing when no overlay is assigned.
        /// </summary>
        private bool Loading {
            set {
                if (loadingOverlay != null) {
                    loadingOverlay.gameObject.SetActive(value);
                }
            }
        }

        /// <summary>
        /// The first instance is the one GetInstance returns.
        /// </summary>
        void Awake() {
            if (instance == null)
                instance = this;
            else
                Destroy(this);
            // gdprConfig must be assigned in the inspector, because every later request reads
            // these values.
            API_KEY = gdprConfig.apiKey;
            compliancyTimeout = gdprConfig.compliancyTimeout;
            minimumTimeout = gdprConfig.minimumTimeout;
            updateTimeout = gdprConfig.updateTimeout;
        }

        public static GDPRService GetInstance() {
            return instance;
        }

        /*****************
        * INITIALIZATION *
        ******************/

        /*
         * Method to initialize gdpr service
         * needs to be called where the dialogs will be shown
         * for correct initialization of the dilogs
         */
        public void Initialize() {
            // Initialize may run again. Reset stops earlier coroutines and closes the dialogs
            // before a new run starts.
            Reset();
            Loading = false;
            if (settingsDialog != null)
                settingsDialog.Initialize();

            //Check if consent was sent by looking at the flag
            if (PlayerPrefs.GetInt(PRIVACY_CONSENT_SENT, -1) == 0) {
                // 0 means consent changed but the server never answered 200, so it is sent again.
                // A missing key (-1) means consent was never set, and nothing is sent.
                StartCoroutine(SendConsentInfo());
            }

            //Send web request to receive advertising identifier
            if (!Application.RequestAdvertisingIdentifierAsync((string advertisingID, bool trackingEnabled, string errorMsg) => {
                //Handle Advertisin Identifier
                advertisingId = advertisingID;

                //In the editor ADID is null
                if (advertisingId == null) {
                    // A null ID is stored as "NA". Consent is then recorded as given, and
                    // SendConsentInfo stores it locally without making a request.
                    advertisingId = "NA";

                    if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_ADID_NA);
                    //Compliancy will always be not compliant
                    OnConsentGiven();
                } else if (PlayerPrefs.HasKey(AID) && !PlayerPrefs.GetString(AID).Equals(advertisingId)) {
                    // A changed identifier resets consent to -1, so the next ShowDialogsIfNeeded
                    // asks again.
                    if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_ADID_Changed);

                    //Advertisin Identifier changed
                    //Consent should be false
                    PlayerPrefs.SetInt(PRIVACY_CONSENT, -1);
                    if (OnConsentChanged != null)
                        OnConsentChanged(false);
                }
                // Stored after the comparison above, so that comparison sees the previous
                // identifier.
                PlayerPrefs.SetString(AID, advertisingId);
            })) {
                // The async request was not started, so its callback never runs and "NA" is set
                // here instead.
                advertisingId = "NA";
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_ADID_NA);
                //Consent will be given if the user previously accepted the terms.
                if (PlayerPrefs.GetInt(TERMS_ACCEPTENCE, 0) == 1) {
                    // Without an identifier, consent is recorded only if the terms were accepted
                    // before. Otherwise the consent dialog skips itself later for "NA".
                    OnConsentGiven();
                }
            }

            // A stored compliancy result skips the server check at start. Only an install with no
            // stored value waits for the server.
            if (PlayerPrefs.HasKey(COMPLIANT)) {
                //Send result
                if (OnUserCompliancyChanged != null)
                    OnUserCompliancyChanged(IsCompliant());

                //If the user is compliant show the dialogs
                if (PlayerPrefs.GetInt(COMPLIANT, 0) == 1) {
                    // This path shows the dialogs from stored state, without a version check.
                    ShowDialogsIfNeeded();
                }
            } else {

                //Block the user from clicking anywhere
                if (OnUserBlockChanged != null) OnUserBlockChanged(true);

                //Show Loading if dialogs are not visible
                Loading = true;

                //Listen to the compliancy changed event
                OnUserCompliancyChanged += CompliancyChanged;

                //A network request is sent to the server to check compliancy
                OnUpdateDone += ShowDialogsIfNeeded;
                // Both handlers are attached before the coroutine starts. Each removes itself, so
                // it acts on the first result only.
                StartCoroutine(CheckIfUserGDPRCompliant());
            }
        }

        private void Reset() {
            StopAllCoroutines();
            // StopAllCoroutines can end a SendConsentInfo before it clears this flag. It is
            // cleared here so later sends are not held forever.
            sendingConsent = false;
            if (dialog != null)
                dialog.Hide();
            if (smallDialog != null)
                smallDialog.Hide();
            if (dataRequestDialog != null)
                dataRequestDialog.Hide();
            if (toggleDialog != null)
                toggleDialog.Hide();
            if (settingsDialog != null)
                settingsDialog.Hide();
            Loading = false;
            // Reset always unblocks, even if nothing was blocked.
            if (OnUserBlockChanged != null) OnUserBlockChanged.Invoke(false);
        }

        //Method to check compliancy on the server
        private IEnumerator CheckIfUserGDPRCompliant() {
            //Send that a compliancy check request was made
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_Update_Compliancy);

            // Every path raises OnUserCompliancyChanged exactly once, so the Initialize chain
            // always goes on. On failure with nothing stored, it reports false.
            UnityWebRequest request = new UnityWebRequest(COMPLIANCY_URL + API_KEY, UnityWebRequest.kHttpVerbGET);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            request.timeout = compliancyTimeout;
            yield return request.Send();

            //Debug
            if (!string.IsNullOrEmpty(request.error))
                Debug.LogWarning("GDPR - " + request.error);

            //Check network error
            if (request.responseCode == 200 && !request.isNetworkError) {

                //Succeded
                compliancyCheckFailed = false;

                try {
                    
                    //Check status code
                    GDPRResponse dgpr_response = JsonUtility.FromJson<GDPRResponse>(request.downloadHandler.text);
                    // Any 2xx in the body's status is accepted, judged by the hundreds digit: 200
                    // and 204 give 2, 404 gives 4.
                    if (dgpr_response.status / 100 % 10 == 2) {

                        //Set compliant if the response is success
                        SetCompliancy(dgpr_response.data.gdpr_compliant);

                        if (OnUserCompliancyChanged != null)
                            OnUserCompliancyChanged(IsCompliant());
                    } else if (OnUserCompliancyChanged != null)
                        OnUserCompliancyChanged(IsCompliant());
                    
                } catch (Exception exception) {
                    // An unparseable answer is logged, and the stored value is reported unchanged.
                    Debug.LogWarning("GDPR - " + exception.Message);
                    if (OnUserCompliancyChanged != null)
                        OnUserCompliancyChanged(IsCompliant());
                }
            } else {

                //Send Analytics about the error
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(GetNetworkErrorEventString("Check_Compliancy", request.responseCode, request.isNetworkError, request.error));

                //Mark Failure
                compliancyCheckFailed = true;
                // No value is stored on failure, so the next Initialize checks again. Until a
                // check succeeds, CheckNewVersions skips the server.
                if (OnUserCompliancyChanged != null)
                    OnUserCompliancyChanged(IsCompliant());
                
            }
            request.Dispose();

            //Update Last Check
            PlayerPrefs.SetString(LAST_UPDATE, GetUTCTimeAsMilliseconds() + "");
        }

        /// <summary>
        /// Every path raises OnUpdateDone exactly once. Opening settings and closing the first-run
        /// loading both depend on that.
        /// </summary>
        private IEnumerator CheckNewVersions(bool background = false) {
            //Check if All Check failed
            if (compliancyCheckFailed) {
                if (OnUpdateDone != null)
                    OnUpdateDone();
                yield break;
            }

            // background uses updateTimeout; the default uses the shorter minimumTimeout.
            int timeout = 0;
            if (background)
                timeout = updateTimeout;
            else
                timeout = minimumTimeout;

            //Check privacy policy
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_Update_Policy);
            // Sends the stored policy hash, or the inspector hash before the server has ever sent
            // one.
            UnityWebRequest request = new UnityWebRequest(PRIVACY_URL + API_KEY + "&version=" + PlayerPrefs.GetString(PRIVACY_HASH, privacyPolicyHash), UnityWebRequest.kHttpVerbGET);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            request.timeout = timeout;
            yield return request.Send();

            //Debug
            if (!string.IsNullOrEmpty(request.error))
                Debug.LogWarning("GDPR - " + request.error);
            
            //Check network error
            if (request.responseCode == 200 && !request.isNetworkError) {
                try {

                    //Check status code
                    GDPRResponse dgpr_response = JsonUtility.FromJson<GDPRResponse>(request.downloadHandler.text);
                    // A modified policy resets consent to -1, so the consent dialog is shown
                    // again. It also stores the new hash and text, which GetPrivacyContent then
                    // returns.
                    if (dgpr_response.status / 100 % 10 == 2 && dgpr_response.data.is_modified) {
                        if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_Policy_Updated);
                        PlayerPrefs.SetInt(PRIVACY_CONSENT, -1);
                        PlayerPrefs.SetString(PRIVACY_HASH, dgpr_response.data.hash);
                        PlayerPrefs.SetString(PRIVACY_CONTENT, dgpr_response.data.content);
                    }

                } catch (Exception exception) {
                    Debug.LogWarning("GDPR - " + exception.Message);
                }

                //Check Terms and Conditions
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_Update_Terms);
                // Terms are checked only after the policy request got a 200. A policy failure
                // skips the terms check.
                request.Dispose();
                // Terms have no inspector fallback hash.
                request = new UnityWebRequest(TERMS_URL + API_KEY + "&version=" + PlayerPrefs.GetString(TERMS_HASH), UnityWebRequest.kHttpVerbGET);
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");
                request.timeout = timeout;
                yield return request.Send();
                if (request.responseCode == 200 && !request.isNetworkError) {
                    try {

                        //Check status code
                        GDPRResponse dgpr_response = JsonUtility.FromJson<GDPRResponse>(request.downloadHandler.text);
                        if (dgpr_response.status / 100 % 10 == 2 && dgpr_response.data.is_modified) {
                            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_Terms_Updated);
                            // Modified terms reset acceptance, so ShowDialogsIfNeeded shows the
                            // terms before consent.
                            PlayerPrefs.SetInt(TERMS_ACCEPTENCE, 0);
                            if (OnTermsAcceptanceChanged != null)
                                OnTermsAcceptanceChanged(false);
                            PlayerPrefs.SetString(TERMS_HASH, dgpr_response.data.hash);
                            PlayerPrefs.SetString(TERMS_CONTENT, dgpr_response.data.content);
                        }

                    } catch (Exception exception) {
                        Debug.LogWarning("GDPR - " + exception.Message);
                    }

                    // Written only when both checks got a 200.
                    PlayerPrefs.SetString(LAST_UPDATE, GetUTCTimeAsMilliseconds() + "");
                    if (OnUpdateDone != null)
                        OnUpdateDone();
                } else {
                    //Send Analytics about the error
                    if (OnAnalyticsEvent != null) OnAnalyticsEvent(GetNetworkErrorEventString("Check_Terms", request.responseCode, request.isNetworkError, request.error));
                    if (OnUpdateDone != null)
                        OnUpdateDone();
                }

            } else {

                //Send Analytics about the error
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(GetNetworkErrorEventString("Check_Policy", request.responseCode, request.isNetworkError, request.error));
                if (OnUpdateDone != null)
                    OnUpdateDone();

            }
            request.Dispose();
        }

        public void ShowDialogsIfNeeded() {
            // A one-shot handler. Removing it is also harmless when Initialize calls this
            // directly.
            OnUpdateDone -= ShowDialogsIfNeeded;

            //Block the user from clicking anywhere
            if (OnUserBlockChanged != null) OnUserBlockChanged(true);

            //Check for terms acceptence     
            if (PlayerPrefs.GetInt(TERMS_ACCEPTENCE, 0) == 0) {
                // Terms come first. The consent dialog follows from OnTermsAccepted, and the user
                // stays blocked until the dialogs are answered.
                ShowTermsDialog();
            } else if (PlayerPrefs.GetInt(PRIVACY_CONSENT, -1) == -1) {
                //Show privacy policy
                ShowConsentDialog();
            } else {

                //Send invent that consent is given
                if (OnConsentChanged != null)
                    OnConsentChanged(IsConsentGiven());

                //Unblock user
                if (OnUserBlockChanged != null)
                    OnUserBlockChanged(false);
            }

            //Hide Loading
            Loading = false;
        }

        /// <summary>
        /// Shows the consent dialog, this is only visible the first time.
        /// </summary>
        private void ShowConsentDialog() {

            //We did not get a valid add identfier, dont show dialog
            if (advertisingId == "NA"){
                // With no identifier, consent is given without asking and the user is unblocked.
                OnConsentGiven();

                //Unblock User
                if (OnUserBlockChanged != null)
                    OnUserBlockChanged(false);
                return;
            }

            //Send that a consent dialog is shown
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_DialogPolicy);

            dialog.SetPositiveTitle("Accept");
            dialog.SetNegativeTitle("Deny");
            dialog.SetTitle("Privacy Policy");
            dialog.SetContent(GetPrivacyContent());
            // Not cancelable, so the user must choose. Both choices unblock.
            dialog.SetCancelable(false);
            dialog.ActivateNegativeButton(true);
            // Runs after the dialog auto-hides, before the unblock listener.
            dialog.AddOnPositiveListener(OnConsentGiven);
            dialog.AddOnPositiveListener(delegate {
                //Unblock user
                if (OnUserBlockChanged != null)
                    OnUserBlockChanged(false);
            });
            dialog.AddOnNegativeListener(delegate {

                OnConsentNotGiven();

                //Unblock User
                if (OnUserBlockChanged != null)
                    OnUserBlockChanged(false);

            });
            dialog.Show();
        }

        private void ShowTermsDialog() {

            //Send analytics that a terms dialog is shown
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_DialogTerms);

            dialog.SetPositiveTitle("Accept");
            dialog.SetNegativeTitle("Deny");
            dialog.SetTitle("Terms Of Use");
            dialog.SetContent(GetTermsContent());
            dialog.SetCancelable(false);
            // Not cancelable, and only Accept has a listener, so the flow continues only through
            // Accept.
            dialog.AddOnPositiveListener(OnTermsAccepted);
            dialog.Show();
        }

        private void OnTermsAccepted() {

            //Send Analytics terms accepted
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_TermsAccepted);

            PlayerPrefs.SetInt(TERMS_ACCEPTENCE, 1);
            if (OnTermsAcceptanceChanged != null)
                OnTermsAcceptanceChanged(true);

            // Called from the terms dialog's listener after it hid itself. The same dialog can
            // therefore be set up and shown again for consent.
            if (PlayerPrefs.GetInt(PRIVACY_CONSENT, -1) == -1) {
                ShowConsentDialog();
            } else {
                //Unblock User
                if (OnUserBlockChanged != null)
                    OnUserBlockChanged(false);
            }
        }

        private void OnConsentGiven() {
            SetConsent(true);
        }

        private void OnConsentNotGiven() {
            SetConsent(false);
        }

        /// <summary>
        /// Sends the consent information to the api server.
        /// </summary>
        private IEnumerator SendConsentInfo() {

            //In case the consent dialog is spamed this variable sonly allows one send request at once
            while (sendingConsent)
                yield return null;
            // Sends run one at a time. A waiting call reads consent when it sends, so the latest
            // value goes out.
            sendingConsent = true;

            UnityWebRequest request = new UnityWebRequest(CONSENT_URL + API_KEY, UnityWebRequest.kHttpVerbPOST);

            //Format platform in a parameter for url
            string platform = Application.platform + "";
            platform = RuntimePlatform.Android + "";

            //Check if advertisingId is null beause the request has not ended
            //Wait for the advertising identifier callback to finish and the ADID to be set
            if (advertisingId == null) {
                yield return new WaitUntil(() => { return advertisingId != null; });
            }

            //On editor simulate accepted results
            if (advertisingId.Equals("NA")) {
                // No request is made. Consent is stored as given and marked sent.
                PlayerPrefs.SetInt(PRIVACY_CONSENT, 1);
                PlayerPrefs.SetInt(PRIVACY_CONSENT_SENT, 1);
            } else {

                //Check internet connection
                if (Application.internetReachability == NetworkReachability.NotReachable)
                    yield return new WaitUntil(() => { return Application.internetReachability != NetworkReachability.NotReachable; });

                //Send data to server in json format
                string userHasConsent = string.Empty;
                // Read at send time, not when the send was queued.
                if (IsConsentGiven()) {
                    userHasConsent = "all";
                }
                GDPRRequest data = new GDPRRequest(advertisingId, platform, PlayerPrefs.GetString(PRIVACY_HASH, privacyPolicyHash), string.Empty, userHasConsent);
                byte[] body = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));
                request.uploadHandler = new UploadHandlerRaw(body);
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");
                request.timeout = updateTimeout;
                // Only a 200 marks it sent. Otherwise the flag stays 0 and the next Initialize
                // sends again.
                yield return request.Send();

                //Check status code
                if (request.responseCode == 200)
                    PlayerPrefs.SetInt(PRIVACY_CONSENT_SENT, 1);
                else {
                    //Send Analytics about the error
                    if (OnAnalyticsEvent != null) OnAnalyticsEvent(GetNetworkErrorEventString("Compliancy", request.responseCode, request.isNetworkError, request.error));
                }
            }

            request.Dispose();
            sendingConsent = false;
        }

        /// <summary>
        /// This method sends a request to the server asking for a email response with the information.
        /// </summary>
        /// <param name="email">Users email to guve the information to.</param>
        private IEnumerator SendInfoRequest(string email) {

            //Start by showing the loading overlay
            Loading = true;

            //Check the email
            email = email.Trim();
            // GetData never returns null, so Trim gets a string. An empty or blank email shows the
            // error without a request.
            if (email == null || email == string.Empty) {
                ShowErrorDialog();
                Loading = false;
                yield break;
            }

            UnityWebRequest request = new UnityWebRequest(INFO_URL + API_KEY, UnityWebRequest.kHttpVerbPOST);

            //Check if advertisingId is null beause the request has not ended
            //Wait for the advertising identifier callback to finish and the ADID to be set
            if (advertisingId == null) {
                yield return new WaitUntil(() => { return advertisingId != null; });
            }

            //Request
            string platform = Application.platform + "";
            platform = RuntimePlatform.Android + "";
            // An info request carries no consent value.
            GDPRRequest data = new GDPRRequest(advertisingId, platform, PlayerPrefs.GetString(PRIVACY_HASH, privacyPolicyHash), email, null);
            byte[] body = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));
            request.uploadHandler = new UploadHandlerRaw(body);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            request.timeout = updateTimeout;
            yield return request.Send();


            if (request.responseCode != 200 || request.isNetworkError) {
                //Send Analytics about the error
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(GetNetworkErrorEventString("Compliancy", request.responseCode, request.isNetworkError, request.error));
                ShowErrorDialog();
            }
            request.Dispose();

            Loading = false;
        }

        /// <summary>
        /// This method sends a request to the server to delete the data according to the user email.
        /// </summary>
        /// <param name="email">Users email to use for deleting</param>
        private IEnumerator SendDeleteInfoRequest(string email) {

            //Start by showing the loading overlay
            Loading = true;

            //Check the email
            email = email.Trim();
            if (email == null || email == string.Empty) {
                ShowErrorDialog();
                Loading = false;
                yield break;
            }

            // Same URL as the info request. The DELETE verb is what makes it a deletion.
            UnityWebRequest request = new UnityWebRequest(INFO_URL + API_KEY, UnityWebRequest.kHttpVerbDELETE);

            //Check if advertisingId is null beause the request has not ended
            //Wait for the advertising identifier callback to finish and the ADID to be set
            if (advertisingId == null) {
                yield return new WaitUntil(() => { return advertisingId != null; });
            }

            //Request
            string platform = Application.platform + "";
            platform = RuntimePlatform.Android + "";
            GDPRRequest data = new GDPRRequest(advertisingId, platform, PlayerPrefs.GetString(PRIVACY_HASH, privacyPolicyHash), email, null);
            byte[] body = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));
            request.uploadHandler = new UploadHandlerRaw(body);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            request.timeout = updateTimeout;
            yield return request.Send();

            // Only OnDeleteRequest reacts. Nothing stored here is reset.
            if (request.responseCode == 200 && !request.isNetworkError) {
                //Mark user as not consent not compliant
                if (OnDeleteRequest != null)
                    OnDeleteRequest();
            } else {
                //Send Analytics about the error
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(GetNetworkErrorEventString("Compliancy", request.responseCode, request.isNetworkError, request.error));
                ShowErrorDialog();
            }
            request.Dispose();

            Loading = false;
        }

        private void CompliancyChanged(bool compliant) {
            // One-shot. If compliant, the version check's OnUpdateDone then runs
            // ShowDialogsIfNeeded. If not, that handler is removed so no dialogs appear.
            OnUserCompliancyChanged -= CompliancyChanged;

            //If its compliant get privacy terms and check if the user had accepted it
            if (compliant) {

                //Check for new versions of the privacy policy and terms of use
                StartCoroutine(CheckNewVersions());
                
            } else {

                //Remove dialog show callback
                OnUpdateDone -= ShowDialogsIfNeeded;

                Loading = false;

                //Unblock User
                if (OnUserBlockChanged != null)
                    OnUserBlockChanged(false);
            }
        }

        /// <summary>
        /// Tries to open the settings dialog and will fail
        /// if not compliant or there is not network connection.
        /// User can try agian later.
        /// </summary>
        public void ShowSettings() {

            // Without a settings dialog, nothing is blocked and no request is made.
            if (settingsDialog == null)
                return;
            
            //When update is done open settings
            OnUpdateDone += OpenSettings;

            //Block the user from clicking anywhere
            if (OnUserBlockChanged != null) OnUserBlockChanged(true);

            //Show Loading
            Loading = true;

            // OnUpdateDone always fires, so settings open even when the network fails, using
            // stored or bundled texts.
            StartCoroutine(CheckNewVersions());
        }

        /// <summary>
        /// Opens Settings dialog.
        /// </summary>
        private void OpenSettings() {
            // One-shot handler.
            OnUpdateDone -= OpenSettings;

            //Send analytics event that the dialog is opened
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_DialogSettings);

            settingsDialog.SetTitle("DalraVo");
            settingsDialog.SetContent(0, GetPrivacyContent());
            settingsDialog.SetContent(1, GetTermsContent());
            settingsDialog.SetTabTitle(0, "Privacy Policy");
            settingsDialog.SetTabTitle(1, "Terms of Use");
            settingsDialog.SetPositiveTitle("Request My Data");
            settingsDialog.SetNegativeTitle("Delete My Data");
            settingsDialog.SetNeutralTitle("Change Consent Status");
            settingsDialog.AddOnPositiveListener(RequestData);
            settingsDialog.AddOnNegativeListener(DeleteData);
            settingsDialog.AddOnNeutralListener(ChangeConsent);
            settingsDialog.AddOnCloseListener(delegate {

                //Unblock user
                if (OnUserBlockChanged != null)
                    OnUserBlockChanged(false);
            });
            // Not cancelable and no auto hide, so the buttons open other dialogs while settings
            // stays open. Only the close listener unblocks.
            settingsDialog.SetCancelable(false);
            settingsDialog.SetAutoHide(false);
            settingsDialog.ActivateNegativeButton(true);
            // The consent toggle is offered only with an identifier and a compliant user.
            if (advertisingId == "NA" || !IsCompliant())
                settingsDialog.ActivateNeutralButton(false);

            settingsDialog.Show();

            //Hide Loading
            Loading = false;

        }

        private void RequestData() {

            //Send analytics event that this dialog is opened
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_DialogRequestData);

            // The same dialog serves both request and delete, so the previous email is cleared.
            dataRequestDialog.Clear();
            dataRequestDialog.SetTitle("Request My Data");
            dataRequestDialog.SetPositiveTitle("Send");
            dataRequestDialog.SetNegativeTitle("Cancel");
            dataRequestDialog.SetContent("Please enter your email address below to view your data. We will send your data to this email address as soon as possible.");
            dataRequestDialog.SetCancelable(true);
            dataRequestDialog.ActivateNegativeButton(true);
            dataRequestDialog.AddOnPositiveListener(delegate {
                StartCoroutine(SendInfoRequest(dataRequestDialog.GetData()));
            });
            dataRequestDialog.Show();
        }

        private void DeleteData() {

            //Send analytics event that this dialog is opened
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_DialogDeleteData);

            dataRequestDialog.Clear();
            dataRequestDialog.SetTitle("Delete My Data");
            // The buttons are swapped: "Cancel" is positive and has no listener, so it only hides.
            // Deletion hangs on the negative button.
            dataRequestDialog.SetPositiveTitle("Cancel");
            dataRequestDialog.SetNegativeTitle("Delete");
            dataRequestDialog.SetContent("Once you delete your data you will lose all progress and will no longer be able to continue your current game.\n\nPlease enter your email address below so that we can inform you once all your data is deleted.\n\n<b>Are you sure you want to delete your data?</b>");
            dataRequestDialog.SetCancelable(true);
            dataRequestDialog.ActivateNegativeButton(true);
            dataRequestDialog.AddOnNegativeListener(delegate {
                StartCoroutine(SendDeleteInfoRequest(dataRequestDialog.GetData()));
            });
            dataRequestDialog.Show();
        }

        private void ChangeConsent() {

            //Send analytics event that this dialog is opened
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_DialogChangeConsent);

            toggleDialog.SetTitle("Change Consent Status");
            toggleDialog.SetPositiveTitle("Close");
            toggleDialog.SetContent(GetConsentInformationContent());
            // Consent is applied only through Close, from the toggle's state. SetConsent ignores a
            // value that has not changed.
            toggleDialog.SetCancelable(false);
            toggleDialog.ActivateToggle(true);
            toggleDialog.SetToggle(IsConsentGiven());
            toggleDialog.ActivateNegativeButton(false);
            toggleDialog.AddOnPositiveListener(delegate {
                SetConsent(toggleDialog.GetToggle());
            });
            toggleDialog.Show();
        }

        /// <summary>
        /// Shows an dialog with a error message for the user.
        /// </summary>
        private void ShowErrorDialog() {

            //Send analytics event that this dialog is opened
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_DialogError);

            // Uses smallDialog so that the content of dialog is not replaced.
            smallDialog.SetTitle("Something Went Wrong");
            smallDialog.SetContent("We couldn't handle your request. Please check the information you provided and your connection. Then try again.");
            smallDialog.SetPositiveTitle("Close");
            smallDialog.ActivateNegativeButton(false);
            smallDialog.SetCancelable(true);
            smallDialog.Show();
        }

        public string GetPrivacyContent() {
            // Server text stored by CheckNewVersions wins over the bundled asset. Empty when there
            // is neither.
            if (PlayerPrefs.HasKey(PRIVACY_CONTENT)) {
                return PlayerPrefs.GetString(PRIVACY_CONTENT);
            } else if (privacyPolicy != null) {
                return privacyPolicy.text;
            }
            return string.Empty;
        }

        public string GetTermsContent() {
            if (PlayerPrefs.HasKey(TERMS_CONTENT)) {
                return PlayerPrefs.GetString(TERMS_CONTENT);
            } else if (termsOfUse != null) {
                return termsOfUse.text;
            }
            return string.Empty;
        }

        public string GetConsentInformationContent() {
            if (consentInformation != null) {
                return consentInformation.text;
            }
            return string.Empty;
        }

        private string GetNetworkErrorEventString(string context, long code, bool isError, string error) {
            return "Context: " + context + " - ResponseCode: " + code + " - IsError: " + isError + " - Error: " + error;
        }

        /// <summary>
        /// Returns the current status of the user consent.
        /// First time is -1, consent given is 1, if consent was not given is 0.
        /// </summary>
        /// <returns></returns>
        public bool IsConsentGiven() {
            // A missing key, -1 and 0 all read as not given.
            return PlayerPrefs.HasKey(PRIVACY_CONSENT) && PlayerPrefs.GetInt(PRIVACY_CONSENT) == 1;
        }

        /// <summary>
        /// Returns the user compliancy with the GDPR.
        /// First time/not compliant is 0 and compliant is 1.
        /// </summary>
        /// <returns></returns>
        public bool IsCompliant() {
            return PlayerPrefs.HasKey(COMPLIANT) && PlayerPrefs.GetInt(COMPLIANT) == 1;
        }

        /// <summary>
        /// Only a change of the stored value sends an event and a request. A missing key gives the
        /// first-time events. A stored -1 counts as a change: -1 to given raises
        /// ConsentChange_Given.
        /// </summary>
        private void SetConsent(bool given) {

            //Check if its the same value
            if (PlayerPrefs.HasKey(PRIVACY_CONSENT) && PlayerPrefs.GetInt(PRIVACY_CONSENT) == (given == false ? 0 : 1)) {
                // Same value: no event and no send.
                return;
            }

            if (given) {

                if (PlayerPrefs.HasKey(PRIVACY_CONSENT) && PlayerPrefs.GetInt(PRIVACY_CONSENT) != 1) {

                    //Event to know if consent is changed or for the first time
                    if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_ConsentChange_Given);
                } else {

                    //Event to know if consent is changed or for the first time
                    if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_ConsentGiven);
                }

                PlayerPrefs.SetInt(PRIVACY_CONSENT, 1);
            } else {

                if (PlayerPrefs.HasKey(PRIVACY_CONSENT) && PlayerPrefs.GetInt(PRIVACY_CONSENT) != 0) {

                    //Event to know if consent is changed or for the first time
                    if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_ConsentChange_NotGiven);
                } else {

                    //Event to know if consent is changed or for the first time
                    if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_ConsentNotGiven);
                }

                PlayerPrefs.SetInt(PRIVACY_CONSENT, 0);
            }

            //Send the new consent to the server
            PlayerPrefs.SetInt(PRIVACY_CONSENT_SENT, 0);
            // The sent flag is reset before the send, so a send that fails or is stopped is
            // repeated by the next Initialize.
            StartCoroutine(SendConsentInfo());

            Debug.Log("GDPR - Consent changed to: " + given);

            //Send event to know the value of the consent
            if (OnConsentChanged != null)
                OnConsentChanged(given);
        }

        /// <summary>
        /// Sets the value of compliant and sends analytics event.
        /// </summary>
        /// <param name="status"></param>
        private void SetCompliancy(bool status) {

            //Check if value is changed
            if (PlayerPrefs.HasKey(COMPLIANT)) {
                // An unchanged value returns with no events. Compliancy_Changed fires only when an
                // earlier value existed.
                if (PlayerPrefs.GetInt(COMPLIANT) == (status == false ? 0 : 1)) {
                    return;
                }

                //Value changed event
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_Compliancy_Changed);
            }

            if (status) {

                //Compliant as true
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_Compliancy_Compliant);
                PlayerPrefs.SetInt(COMPLIANT, 1);
            } else {

                //Compliant as false
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_Compliancy_NotCompliant);
                PlayerPrefs.SetInt(COMPLIANT, 0);
            }
        }

        private long GetUTCTimeAsMilliseconds() {
            // Local time converted to UTC. One second after the epoch gives 1000.
            System.DateTime datetime = System.DateTime.Now;
            datetime = datetime.ToUniversalTime();

            return (long)(datetime - UnixEpoch).TotalMilliseconds;
        }
    } //GDPRSERVICE CLASS

}
