using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;

namespace Game.Tests
{
    /// <summary>
    /// The start (examples/Play) inside this process, for tests that look at the state behind the screen. The game and the
    /// engine stand-in are loaded in a context of their own, so each instance starts with fresh statics, as a new process.
    /// </summary>
    public sealed class InProcess
    {
        /// <summary>
        /// Loads Play, Game and UnityEngine from the test folder into a collectible context. Any
        /// other assembly resolves from the default context through the null return, so framework
        /// types stay shared with the tests.
        /// </summary>
        sealed class GameContext : AssemblyLoadContext
        {
            static readonly string[] own = { "Play", "Game", "UnityEngine" };

            public GameContext() : base(isCollectible: true) { }

            protected override Assembly Load(AssemblyName name) =>
                own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
        }

        readonly GameContext context = new GameContext();
        readonly dynamic host;

        public StringWriter Output { get; } = new StringWriter();

        /// <summary>
        /// Starts the game. <paramref name="currentEvent"/>, when given, is the only event, running from yesterday to
        /// tomorrow, or a month ago when not <paramref name="running"/> (the game's events follow the clock; the data
        /// is a copy of src/Resources with that event). <paramref name="culture"/> is the device's language.
        /// </summary>
        public InProcess(Run run, bool online = true, string currentEvent = null, bool running = true, string culture = "")
        {
            Directory.CreateDirectory(run.Data);
            // Process-wide settings, set before the scene loads. Offline runs get a local address
            // in place of the test server.
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", run.Data);
            Environment.SetEnvironmentVariable("UNITY_SERVER_URL", online ? Run.Server.Url.TrimEnd('/') : "http://127.0.0.1:9");
            // An empty culture name is the invariant culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            // The game's console output goes to Output, which Screen and Play read.
            Console.SetOut(Output);
            // A fixed seed gives the engine the same random sequence on every run.
            Type("UnityEngine.Random").GetMethod("InitState").Invoke(null, new object[] { 7 });
            if (currentEvent != null) Type("UnityEngine.Resources").GetProperty("Root").SetValue(null, Resources(run, currentEvent, running ? 0 : -30));
            Type("Play.Scene").GetMethod("Load").Invoke(null, null);
            host = Activator.CreateInstance(Type("Play.Host"), Output);
        }

        static string Resources(Run run, string currentEvent, int shift)
        {
            string source = Path.Combine(AppContext.BaseDirectory, "Resources"), root = Path.Combine(run.Data, "Resources");
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(root, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            // Dates are M/d/yyyy in the invariant culture. With shift -30, the window runs from 31
            // to 29 days ago.
            string day(int offset) => DateTime.Now.AddDays(shift + offset).ToString("M/d/yyyy", CultureInfo.InvariantCulture);
            File.WriteAllText(Path.Combine(root, "Events", "EventData.json"),
                $"{{ \"Events\": [ {{ \"EventName\": \"{currentEvent}\", \"StartDate\": \"{day(-1)}\", \"EndDate\": \"{day(1)}\", \"isEnable\": true }} ] }}");
            return root;
        }

        /// <summary>
        /// Assemblies already loaded are searched first. Otherwise the prefix picks one: Play.*
        /// from Play, UnityEngine* from UnityEngine, the rest from Game. A missing type throws.
        /// </summary>
        public Type Type(string name) => context.Assemblies.Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
            ?? context.LoadFromAssemblyName(new AssemblyName(name.StartsWith("Play.") ? "Play" : name.StartsWith("UnityEngine") ? "UnityEngine" : "Game")).GetType(name, true);

        /// <summary>A static field or property of a game type.</summary>
        public dynamic Static(string type, string member)
        {
            var t = Type(type);
            var flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            // A field is tried before a property of the same name.
            return (dynamic)t.GetField(member, flags)?.GetValue(null) ?? t.GetProperty(member, flags).GetValue(null);
        }

        /// <summary>The active objects of a game type (UnityEngine.Object.FindObjectsOfType).</summary>
        public dynamic[] All(string type)
        {
            // Picks the generic overload.
            var find = Type("UnityEngine.Object").GetMethods().First(m => m.Name == "FindObjectsOfType" && m.IsGenericMethod);
            return ((Array)find.MakeGenericMethod(Type(type)).Invoke(null, null)).Cast<dynamic>().ToArray();
        }

        public dynamic Player => Static("GameManager", "Instance").playerCharacter;

        /// <summary>The last "show" block of the output.</summary>
        public string Screen => Output.ToString().Substring(Output.ToString().LastIndexOf("--- t=", StringComparison.Ordinal));

        /// <summary>A Vector2 of the game's engine.</summary>
        public dynamic Vector(float x, float y) => Activator.CreateInstance(Type("UnityEngine.Vector2"), x, y);

        /// <summary>Runs frames until the screen controller shows the screen (at most 30 s of game time).</summary>
        public void Until(string screen)
        {
            // 60 steps of 0.5 s make the 30 s limit.
            for (int i = 0; i < 60 && Static("UIScreenController", "Instance").CurrentScreenType.ToString() != screen; i++) Play("wait 0.5");
            if (Static("UIScreenController", "Instance").CurrentScreenType.ToString() != screen) throw new InvalidOperationException("no " + screen + " screen");
        }

        public void Play(params string[] commands)
        {
            foreach (var c in commands)
                if (!host.Execute(c)) throw new InvalidOperationException(Output.ToString());
            // Output accumulates, so once exception text is printed, every later Play throws with
            // the whole output as its message.
            if (Output.ToString().Contains("Exception:")) throw new InvalidOperationException(Output.ToString());
        }
    }
}
