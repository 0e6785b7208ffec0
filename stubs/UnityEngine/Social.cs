// Stand-in for Unity's Social API over the platform's game service (Google Play Games, Game Center), which is not here:
// a local user that signs in, the best score kept per leaderboard id, and a leaderboard screen printed to standard output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Social
    {
        static readonly Dictionary<string, long> best = new Dictionary<string, long>();

        public static LocalUser localUser { get; } = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool signedIn = localUser.authenticated;
            if (signedIn && (!best.TryGetValue(board, out long kept) || score > kept)) best[board] = score;
            callback?.Invoke(signedIn);
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("Leaderboards:");
            foreach (var entry in best) Console.WriteLine($"  {entry.Key}: {entry.Value}");
        }
    }

    public class LocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback?.Invoke(true);
        }
    }
}
