using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Play
{
    /// <summary>
    /// The start: loads the scene, then reads commands one a line from a file (first argument) or standard input.
    /// PlayerPrefs live under Application.persistentDataPath (UNITY_DATA_PATH sets it).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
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
