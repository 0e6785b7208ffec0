/*
 * Wraps Unity's Social API and keeps one PlayerPrefs flag recording whether the last sign-in
 * attempt succeeded. ReportScore and ShowLeaderboards only log when not signed in;
 * OnApplicationPause uses the flag to try a silent sign-in again on resume. Initialize only sets
 * whether Log writes its messages.
 */
using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Sign-in to the platform's game service, leaderboard scores and the leaderboard screen, through Unity's Social API.
    /// </summary>
    public class SocialPlatformManager
    {
        /// <summary>
        /// PlayerPrefs key: 1 after a successful sign-in, 0 after a failed one, absent before any
        /// attempt.
        /// </summary>
        const string LoggedInKey = "SocialPlatformLoggedIn";

        bool debugLogEnabled;

        /// <summary>
        /// Signed in now.
        /// </summary>
        public bool IsAuthenticated
        {
            get
            {
                return Social.localUser.authenticated;
            }
        }

        /// <summary>
        /// The player stayed signed in last time, so sign-in is tried again without asking.
        /// </summary>
        public bool IsLoggedin
        {
            get
            {
                // Read from PlayerPrefs, so unlike IsAuthenticated it outlasts the session.
                return PlayerPrefs.GetInt(LoggedInKey, 0) == 1;
            }
        }

        public void Initialize(bool debugLogEnabled)
        {
            this.debugLogEnabled = debugLogEnabled;
        }

        public void Authenticate(Action<bool> callback)
        {
            // The result arrives later in this callback; the flag is written on every result, so
            // one failed attempt clears it and stops the retries on resume.
            Social.localUser.Authenticate(success =>
            {
                PlayerPrefs.SetInt(LoggedInKey, success ? 1 : 0);
                Debug.Log("SocialPlatformManager - signed in : " + success);

                // May be null, as OnApplicationPause passes it.
                if (callback != null)
                    callback(success);
            });
        }

        public void ReportScore(long score, string leaderboardId)
        {
            if (!IsAuthenticated)
            {
                // Written only when debug logging is on; the score is dropped, not kept for later.
                Log(string.Format("ReportScore - not signed in, score {0} for {1} not reported", score, leaderboardId));
                return;
            }

            // The lambda captures score and leaderboardId so the result can be logged when it
            // arrives.
            Social.ReportScore(score, leaderboardId, success => Debug.LogFormat("SocialPlatformManager - score {0} reported to {1} : {2}", score, leaderboardId, success));
        }

        public void ShowLeaderboards()
        {
            if (!IsAuthenticated)
            {
                Log("ShowLeaderboards - not signed in");
                return;
            }

            Social.ShowLeaderboardUI();
        }

        public void OnApplicationPause(bool paused)
        {
            // Example: flag 1, signed out, app resumes with paused false, so Authenticate(null)
            // runs. On pause, or with the flag at 0, nothing happens.
            if (!paused && IsLoggedin && !IsAuthenticated)
                Authenticate(null);
        }

        void Log(string message)
        {
            // False until Initialize(true), so nothing is logged before it.
            if (debugLogEnabled)
                Debug.Log("SocialPlatformManager - " + message);
        }
    }
}
