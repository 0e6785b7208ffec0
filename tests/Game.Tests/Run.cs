using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs the start (examples/Play) in its own process with a script of input commands, as a player would, and gives
    /// back what it printed and what it saved. Each run is a fresh start of the game; runs on one folder follow each other.
    /// </summary>
    public sealed class Run
    {
        /// <summary>
        /// Started once, on first use, and kept for every test in the run.
        /// </summary>
        static readonly Lazy<StandInServer> server = new Lazy<StandInServer>(() => StandInServer.Start());

        public static StandInServer Server => server.Value;

        /// <summary>
        /// A new folder for each Run, so separate Runs never share saves.
        /// </summary>
        public string Data { get; } = Path.Combine(Path.GetTempPath(), "royalmob-tests", Guid.NewGuid().ToString("N"));

        public string Output { get; private set; } = "";

        /// <summary>Plays the commands and returns what the game printed; fails on an exception in the game.</summary>
        public string Play(params string[] commands) => Play(true, commands);

        public string PlayOffline(params string[] commands) => Play(false, commands);

        string Play(bool online, string[] commands)
        {
            Directory.CreateDirectory(Data);
            string script = Path.Combine(Data, "input.txt");
            File.WriteAllLines(script, commands);
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Play.dll"));
            start.ArgumentList.Add(script);
            start.Environment["UNITY_DATA_PATH"] = Data;
            // A fixed seed keeps bots and maps the same from one run to the next.
            start.Environment["UNITY_RANDOM_SEED"] = "7";
            start.Environment["UNITY_SERVER_URL"] = online ? Server.Url.TrimEnd('/') : "http://127.0.0.1:9";
            using var process = Process.Start(start);
            // stderr is drained in parallel so that neither pipe can fill up and block the game
            // while stdout is read to its end.
            var stderr = process.StandardError.ReadToEndAsync();
            Output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, Output + stderr.Result);
            // An exception printed by the game fails the run even when the exit code is 0.
            Assert.DoesNotContain("Exception:", Output);
            return Output;
        }

        /// <summary>The saved PlayerPrefs.</summary>
        public Dictionary<string, JsonElement> Prefs =>
            JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Path.Combine(Data, "PlayerPrefs.json")));

        /// <summary>
        /// A missing key reads as 0. JSON numbers are read as double and cut to int, so 30.0 gives
        /// 30.
        /// </summary>
        public int Int(string key) => Prefs.TryGetValue(key, out var v) ? (int)v.GetDouble() : 0;

        public float Float(string key) => Prefs.TryGetValue(key, out var v) ? (float)v.GetDouble() : 0f;

        /// <summary>The last "show" block of the output.</summary>
        public string Screen => Output.Substring(Output.LastIndexOf("--- t=", StringComparison.Ordinal));

        /// <summary>Commands that take a new player from the First screen into a Classic match.</summary>
        public static readonly string[] FirstMatch = { "wait 1", "tap Canvas/FirstScreen/playButton", "tap Canvas/TutorialScreen/ActionButton", "wait 6" };
    }
}
