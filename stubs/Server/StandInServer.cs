// Stand-in for the studio's servers, on 127.0.0.1: the GDPR server (is consent needed, terms and privacy texts with their
// hash, consent and data requests), the receipt-validation server (refuses every receipt) and the cross-promotion
// server (a campaign with an image, in the encrypted form the client reads). The game reaches it through the setting
// UNITY_SERVER_URL of the engine stand-in; requests are told apart by path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using DalraVo.Security;
using DalraVo.TransportLayer;

namespace StandIn
{
    public class StandInServer : IDisposable
    {
        public const string PrivacyText = "Privacy Policy: we keep your advertising id and your consent answer.";
        public const string TermsText = "Terms of Use: play fair.";

        /// <summary>The GDPR API's success status: the client takes a status whose hundreds digit is 2 as success.</summary>
        const int Success = 200;

        readonly HttpListener listener = new HttpListener();
        readonly string crossPromotionSecret;

        /// <summary>Whether the player must consent (the GDPR server's answer to the compliancy check).</summary>
        public bool ConsentRequired { get; set; } = true;

        /// <summary>Every request seen, as "METHOD /path", for the log and for tests.</summary>
        public List<string> Requests { get; } = new List<string>();

        /// <summary>The consent answers posted by the game (the body's JSON).</summary>
        public List<string> Consents { get; } = new List<string>();

        public string Url { get; }

        public StandInServer(int port, string crossPromotionSecret)
        {
            this.crossPromotionSecret = crossPromotionSecret;
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Loop);
        }

        /// <summary>Starts on a free port; the cross-promotion secret comes from the game's CrossPromotionConfig.</summary>
        public static StandInServer Start(int port = 0)
        {
            var config = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "CrossPromotionConfig.json")));
            string secret = config.RootElement.GetProperty("API_SECRET").GetString();
            if (port != 0) return new StandInServer(port, secret);
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return new StandInServer(free, secret);
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception e)
                {
                    Console.WriteLine("stand-in server: " + e.Message);
                    Reply(context, 500, "{\"status\":500}");
                }
            }
        }

        static string Body(HttpListenerRequest request)
        {
            using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
            return reader.ReadToEnd();
        }

        static void Reply(HttpListenerContext context, int code, string json) => Reply(context, code, Encoding.UTF8.GetBytes(json), "application/json");

        static void Reply(HttpListenerContext context, int code, byte[] body, string type)
        {
            context.Response.StatusCode = code;
            context.Response.ContentType = type;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            lock (Requests) Requests.Add(request.HttpMethod + " " + path);
            Console.WriteLine($"stand-in server: {request.HttpMethod} {request.Headers["X-Original-Host"]}{request.Url.PathAndQuery}");
            switch (path)
            {
                case "/v1":
                    Reply(context, 200, Json(new { status = Success, data = new { gdpr_compliant = ConsentRequired } }));
                    return;
                case "/v1/privacy":
                    Reply(context, 200, Document(request.QueryString["version"], PrivacyText));
                    return;
                case "/v1/terms":
                    Reply(context, 200, Document(request.QueryString["version"], TermsText));
                    return;
                case "/v1/consent":
                    lock (Consents) Consents.Add(Body(request));
                    Reply(context, 200, Json(new { status = Success }));
                    return;
                case "/v1/info":
                    Body(request);
                    Reply(context, 200, Json(new { status = Success }));
                    return;
                case "/api/v1/validation/receipt":
                    Body(request);
                    Reply(context, 400, Json(new { status = ValidationResponseCode.TOKEN_NOT_FOUND_ERROR, state = 1 }));
                    return;
                case "/api/v1/ad":
                    Body(request);
                    Reply(context, 200, Encrypted(Campaign(request)));
                    return;
                case "/api/v1/action":
                    Body(request);
                    Reply(context, 200, Encrypted(new { status = "OK" }));
                    return;
            }
            if (path.StartsWith("/images/"))
            {
                Reply(context, 200, Picture(), "image/png");
                return;
            }
            Reply(context, 404, Json(new { status = 404 }));
        }

        static string Json(object value) => JsonSerializer.Serialize(value);

        static string Hash(string text) => Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

        static string Document(string clientVersion, string text)
        {
            string hash = Hash(text);
            return Json(new { status = Success, data = new { is_modified = clientVersion != hash, hash, content = text } });
        }

        string Encrypted(object value) => Json(new { data = DalraVoSecurity.EncryptStringAES(Json(value), crossPromotionSecret) });

        static object Campaign(HttpListenerRequest request)
        {
            string host = request.Headers["X-Original-Host"] ?? request.Url.Host;
            return new
            {
                status = "FILL",
                req_id = Guid.NewGuid().ToString("N"),
                campaign = new { id = "campaign-1", version = "1", image_url = $"https://{host}/images/campaign-1.png" },
                strategy = new { id = "strategy-1", version = "1" },
                project = new { store_url = "https://play.google.com/store/apps/details?id=com.studio.othergame" },
            };
        }

        /// <summary>The campaign's picture: a small two-colour banner.</summary>
        static byte[] Picture()
        {
            var texture = new UnityEngine.Texture2D(64, 32);
            for (int y = 0; y < 32; y++)
                for (int x = 0; x < 64; x++)
                    texture.SetPixel(x, y, x < 32 ? new UnityEngine.Color(1f, 0.5f, 0f) : new UnityEngine.Color(0f, 0.4f, 1f));
            return texture.EncodeToPNG();
        }

        public void Dispose() => listener.Close();

        public static void Main(string[] args)
        {
            int port = 5080;
            for (int i = 0; i < args.Length - 1; i++)
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
            var server = Start(port);
            if (Array.IndexOf(args, "--no-consent") >= 0) server.ConsentRequired = false;
            Console.WriteLine($"stand-in server on {server.Url} (set UNITY_SERVER_URL={server.Url.TrimEnd('/')} for the game); Ctrl+C stops it");
            Task.Delay(-1).Wait();
        }
    }
}
