// Stand-in for Unity's Debug, Application, SystemInfo, Screen, PlayerPrefs (saved to a file), RemoteSettings (local values),
// Resources (JSON files in the output's Resources folder) and TextAsset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Errors and exceptions logged since the last reset; hosts and tests read it.</summary>
        public static int ErrorCount { get; set; }

        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) { ErrorCount++; Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception e) { ErrorCount++; Console.WriteLine("Exception: " + e); }
        /// <summary>
        /// The drawing calls do nothing in this stub, whereas Unity draws these lines in the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        static string dataPath;

        /// <summary>Set by the host; else UNITY_DATA_PATH, else a folder under the user's local application data.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                    if (string.IsNullOrEmpty(dataPath))
                        dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RoyalMobIO");
                }
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Unity's persistentDataPath is read-only. This setter also drops the loaded
            // PlayerPrefs, so the next read comes from PlayerPrefs.json in the new folder and
            // unsaved changes are lost.
            set
            {
                dataPath = value;
                PlayerPrefs.Reload();
            }
        }

        /// <summary>
        /// This is always Android in this stub, whatever the machine runs; Unity reports the
        /// platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isPlaying => true;
        public static string identifier => "com.midavel.io.clone";
        public static string version => "1.0";
        public static string unityVersion => "2019.4";
        public static int targetFrameRate { get; set; } = 60;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>The last URL the game opened (store pages, social pages), and all of them in order.</summary>
        public static string LastOpenedURL { get; private set; }
        public static readonly List<string> OpenedURLs = new List<string>();

        /// <summary>
        /// The URL is only recorded and logged; Unity would open it in the system browser or the
        /// app that handles it.
        /// </summary>
        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            OpenedURLs.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>The device's advertising id: UNITY_ADVERTISING_ID, else one made for this data folder.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            string id = Environment.GetEnvironmentVariable("UNITY_ADVERTISING_ID");
            if (string.IsNullOrEmpty(id)) id = SystemInfo.deviceUniqueIdentifier;
            // The callback runs before this method returns and always reports tracking as enabled
            // with no error, while Unity answers asynchronously.
            callback(id, true, null);
            return true;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }

        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string deviceModel => "StandIn Device";
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    /// <summary>PlayerPrefs kept in PlayerPrefs.json under Application.persistentDataPath, written at the end of each frame and on Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static bool dirty;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null) Load();
                return values;
            }
        }

        internal static void Reload() => values = null;

        static void Load()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
            foreach (var p in doc.RootElement.EnumerateObject())
            {
                if (p.Value.ValueKind == JsonValueKind.String) values[p.Name] = p.Value.GetString();
                else if (p.Value.TryGetInt32(out int i) && !p.Value.GetRawText().Contains(".")) values[p.Name] = i;
                else values[p.Name] = (float)p.Value.GetDouble();
            }
        }

        internal static void Flush()
        {
            if (dirty) Save();
        }

        public static void Save()
        {
            if (values == null) return;
            dirty = false;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) dirty = true;
        }

        public static void SetInt(string key, int value) { Values[key] = value; dirty = true; }
        public static void SetFloat(string key, float value) { Values[key] = value; dirty = true; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; dirty = true; }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) ? v is float f ? f : v is int i ? i : defaultValue : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    }

    /// <summary>Unity's remote settings, served here from local values: RemoteSettings.json under persistentDataPath, read at ForceUpdate.</summary>
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        static Dictionary<string, string> cache;

        public static event UpdatedEventHandler Updated;

        static string FilePath => Path.Combine(Application.persistentDataPath, "RemoteSettings.json");

        static Dictionary<string, string> Values => cache ??= Read();

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;

        /// <summary>Reads the local remote values again and raises Updated.</summary>
        public static void ForceUpdate()
        {
            cache = Read();
            Updated?.Invoke();
        }

        static Dictionary<string, string> Read()
        {
            var fresh = new Dictionary<string, string>();
            if (File.Exists(FilePath))
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                foreach (var p in doc.RootElement.EnumerateObject())
                    fresh[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
            }
            return fresh;
        }

        internal static void Reset()
        {
            cache = null;
            Updated = null;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() { }

        public TextAsset(string text) { this.text = text; }

        public string text { get; set; } = "";

        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>Assets as JSON in JsonUtility's form under the output's Resources folder; text assets as .txt.</summary>
    public static class Resources
    {
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>
        /// An untyped load here finds only .txt files and gives null for a .json asset, unlike
        /// Unity, which returns the asset whatever its type.
        /// </summary>
        public static Object Load(string path) => Load(path, null);

        public static Object Load(string path, Type type)
        {
            string json = Path.Combine(Root, path + ".json");
            string txt = Path.Combine(Root, path + ".txt");
            if (type == typeof(TextAsset) || type == null && File.Exists(txt))
            {
                string file = File.Exists(txt) ? txt : json;
                return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
            }
            // Any sprite path gives a blank sprite named after it, even when no file lies behind
            // it; Unity returns null for a sprite that does not exist.
            if (type == typeof(Sprite))
                return Sprite.Blank(Path.GetFileName(path));
            if (type == null || !File.Exists(json)) return null;
            var asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
            JsonUtility.FromJsonOverwrite(File.ReadAllText(json), asset);
            asset.name = Path.GetFileName(path);
            return asset;
        }

        /// <summary>Every asset of the type in a folder, in file name order.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            var assets = new List<T>();
            foreach (var file in Directory.GetFiles(dir, "*.json").OrderBy(f => f, StringComparer.Ordinal))
                assets.Add(Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(file))));
            return assets.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var r = new ResourceRequest { asset = Load<T>(path) };
            // The request is already complete when it is returned, unlike Unity, where it finishes
            // over later frames.
            r.Complete();
            return r;
        }
    }
}
