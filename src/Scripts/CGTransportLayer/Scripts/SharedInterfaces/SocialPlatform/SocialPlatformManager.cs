using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Sign-in to the platform's game service, leaderboard scores and the leaderboard screen.
    /// There is no game service here: sign-in is a stand-in that always refuses, so scores are not reported
    /// and leaderboards are not shown.
    /// </summary>
    public class SocialPlatformManager
    {
        const string LoggedInKey = "SocialPlatformLoggedIn";

        bool debugLogEnabled;
        bool isAuthenticated;

        /// <summary>
        /// Signed in now.
        /// </summary>
        public bool IsAuthenticated
        {
            get
            {
                return isAuthenticated;
            }
        }

        /// <summary>
        /// The player stayed signed in last time, so sign-in is tried again without asking.
        /// </summary>
        public bool IsLoggedin
        {
            get
            {
                return PlayerPrefs.GetInt(LoggedInKey, 0) == 1;
            }
        }

        public void Initialize(bool debugLogEnabled)
        {
            this.debugLogEnabled = debugLogEnabled;
        }

        public void Authenticate(Action<bool> callback)
        {
            // Stand-in for the platform's sign-in, which is not rebuilt: it refuses.
            isAuthenticated = false;
            PlayerPrefs.SetInt(LoggedInKey, 0);
            Debug.Log("SocialPlatformManager - sign-in refused: no game service");

            if (callback != null)
                callback(false);
        }

        public void ReportScore(long score, string leaderboardId)
        {
            if (!isAuthenticated)
            {
                Log(string.Format("ReportScore - not signed in, score {0} for {1} not reported", score, leaderboardId));
                return;
            }

            Debug.LogFormat("SocialPlatformManager - score {0} reported to {1}", score, leaderboardId);
        }

        public void ShowLeaderboards()
        {
            if (!isAuthenticated)
            {
                Log("ShowLeaderboards - not signed in");
                return;
            }

            Debug.Log("SocialPlatformManager - leaderboards shown");
        }

        public void OnApplicationPause(bool paused)
        {
            if (!paused && IsLoggedin && !isAuthenticated)
                Authenticate(null);
        }

        void Log(string message)
        {
            if (debugLogEnabled)
                Debug.Log("SocialPlatformManager - " + message);
        }
    }
}
