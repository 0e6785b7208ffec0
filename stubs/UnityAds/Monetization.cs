// Stand-in for Unity Ads' Monetization API (UnityEngine.Monetization): no ad network is reached. Once initialized,
// every placement the game asks about becomes ready, and a shown ad plays to its end (ShowResult.Finished).
using System;
using System.Collections.Generic;

namespace UnityEngine.Monetization
{
    public enum ShowResult { Failed, Skipped, Finished }

    public enum PlacementContentState { Waiting, Ready, NoFill }

    public delegate void ShowAdFinishCallback(ShowResult finishState);

    public class PlacementContent
    {
        internal readonly string placementId;

        internal PlacementContent(string placementId) { this.placementId = placementId; }

        public PlacementContentState state { get; internal set; } = PlacementContentState.Waiting;
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        internal ShowAdPlacementContent(string placementId) : base(placementId) { }

        public void Show(ShowAdFinishCallback showAdFinishCallback = null)
        {
            if (state != PlacementContentState.Ready)
            {
                showAdFinishCallback?.Invoke(ShowResult.Failed);
                return;
            }
            Debug.Log("UnityAds - ad shown: " + placementId);
            showAdFinishCallback?.Invoke(ShowResult.Finished);
        }
    }

    public class PlacementContentStateChangeEventArgs : EventArgs
    {
        internal PlacementContentStateChangeEventArgs(string placementId, PlacementContent placementContent)
        {
            this.placementId = placementId;
            this.placementContent = placementContent;
        }

        public string placementId { get; }
        public PlacementContent placementContent { get; }
    }

    public static class Monetization
    {
        static readonly Dictionary<string, ShowAdPlacementContent> placements = new Dictionary<string, ShowAdPlacementContent>();

        public static event EventHandler<PlacementContentStateChangeEventArgs> onPlacementContentStateChange;

        public static bool isSupported => true;

        public static bool isInitialized { get; private set; }

        /// <summary>
        /// Both arguments are ignored here, and initialization finishes inside this call. The Unity
        /// Ads SDK instead initializes asynchronously for the given game id.
        /// </summary>
        public static void Initialize(string gameId, bool testMode) => isInitialized = true;

        public static bool IsReady(string placementId) => isInitialized && Placement(placementId).state == PlacementContentState.Ready;

        public static PlacementContent GetPlacementContent(string placementId) => isInitialized ? Placement(placementId) : null;

        /// <summary>A placement is loaded the first time it is asked about.</summary>
        static ShowAdPlacementContent Placement(string placementId)
        {
            if (placementId == null) placementId = "";
            if (!placements.TryGetValue(placementId, out var content))
            {
                content = new ShowAdPlacementContent(placementId);
                placements[placementId] = content;
                content.state = PlacementContentState.Ready;
                // The event is raised synchronously inside the first query that names the
                // placement. In the SDK it comes later, once the placement's content has loaded.
                onPlacementContentStateChange?.Invoke(null, new PlacementContentStateChangeEventArgs(placementId, content));
            }
            return content;
        }
    }
}
