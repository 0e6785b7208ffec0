using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Play
{
    /// <summary>
    /// The start: loads the scene, then reads commands one a line from a file (first argument) or standard input.
    /// PlayerPrefs live under Application.persistentDataPath (UNITY_DATA_PATH sets it); UNITY_SERVER_URL points the game's
    /// servers at the stand-in server.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            // UNITY_RANDOM_SEED makes a run repeat itself (Unity seeds Random anew at every start).
            if (int.TryParse(Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED"), out int seed)) UnityEngine.Random.InitState(seed);
            Scene.Load();
            var host = new Host(Console.Out);
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;
            bool ok = true;
            while ((line = input.ReadLine()) != null)
                ok &= host.Execute(line);
            PlayerPrefs.Save();
            return ok ? 0 : 1;
        }
    }
}
