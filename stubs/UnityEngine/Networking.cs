// Stand-in for UnityEngine.Networking: UnityWebRequest does real HTTP with HttpClient. When the setting UNITY_SERVER_URL is set
// (for example http://127.0.0.1:5080), every request to another host goes to that server instead, path and query kept,
// with the original host in the X-Original-Host header: that is how the game's servers are pointed at the stand-in server.
// A request ends within its timeout (30 s when none is set).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                return t.LoadImage(data) ? t : null;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbDELETE = "DELETE";

        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
        Task task;

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone => task != null && task.IsCompleted;
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        /// <summary>
        /// In this stub a finished request is only ever Success, ConnectionError or ProtocolError.
        /// Unlike in Unity, DataProcessingError is never produced, because no download handler here
        /// can fail.
        /// </summary>
        public Result result => !isDone ? Result.InProgress : isNetworkError ? Result.ConnectionError : isHttpError ? Result.ProtocolError : Result.Success;

        public UnityWebRequest() : this(null, kHttpVerbGET) { }

        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Delete(string url) => new UnityWebRequest(url, kHttpVerbDELETE);

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        [Obsolete("Use SendWebRequest")]
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new WebOperation(this);
            task = Run();
            return op;
        }

        /// <summary>
        /// The frame loop runs faster than real time, so a coroutine that waits on a request holds its frame until the
        /// request has finished: to the game a request always takes one frame.
        /// </summary>
        sealed class WebOperation : UnityWebRequestAsyncOperation
        {
            public WebOperation(UnityWebRequest r) { webRequest = r; }
            internal override bool Done
            {
                get
                {
                    webRequest.Wait();
                    return true;
                }
            }
        }

        /// <summary>Where a request really goes: the stand-in server when UNITY_SERVER_URL is set.</summary>
        internal static Uri Route(string url, out string originalHost)
        {
            var uri = new Uri(url);
            originalHost = null;
            string server = Environment.GetEnvironmentVariable("UNITY_SERVER_URL");
            if (string.IsNullOrEmpty(server) || uri.IsLoopback) return uri;
            originalHost = uri.Host;
            return new Uri(new Uri(server), uri.PathAndQuery);
        }

        async Task Run()
        {
            try
            {
                var target = Route(url, out string originalHost);
                var msg = new HttpRequestMessage(new HttpMethod(method), target);
                if (originalHost != null) msg.Headers.TryAddWithoutValidation("X-Original-Host", originalHost);
                if (uploadHandler?.data != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data);
                    msg.Content.Headers.TryAddWithoutValidation("Content-Type", headers.TryGetValue("Content-Type", out var ct) ? ct : "application/octet-stream");
                }
                foreach (var h in headers)
                    if (h.Key != "Content-Type") msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                // Here a timeout of zero or less falls back to 30 seconds. In Unity, a timeout of
                // zero means no timeout is applied.
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 30));
                var response = await client.SendAsync(msg, cts.Token).ConfigureAwait(false);
                responseCode = (long)response.StatusCode;
                var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                var rh = new Dictionary<string, string>();
                foreach (var h in response.Headers) rh[h.Key] = string.Join(",", h.Value);
                responseHeaders = rh;
                if (downloadHandler != null)
                {
                    downloadHandler.data = body;
                    downloadHandler.isDone = true;
                }
                if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                responseCode = 0;
                error = e is OperationCanceledException ? "Request timeout" : "Cannot resolve destination host";
            }
        }

        internal void Wait() => task?.Wait();

        /// <summary>
        /// Dispose does nothing in this stub. Unity's UnityWebRequest.Dispose releases the
        /// request's resources and, by default, disposes its upload and download handlers as well.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
    }
}

namespace UnityEngine
{
    /// <summary>The old WWW class, over UnityWebRequest.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest request;

        public WWW(string url)
        {
            request = Networking.UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public override bool keepWaiting
        {
            get
            {
                request.Wait();
                return false;
            }
        }

        public bool isDone => request.isDone;
        public string error => request.error;
        public string text => request.downloadHandler.text;
        public byte[] bytes => request.downloadHandler.data;
        public void Dispose() { }
    }
}
