using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

using UnityEngine;


namespace DalraVo.TransportLayer.Development
{
    public class AppTrackingManager : IAppTrackingManager
    {
        #region Fields

        /// <summary>
        /// Is App Tracking instacne is ready to use?
        /// </summary>
        private bool isInitialized = false;

        /// <summary>
        /// Is stop all tracking opertaions?
        /// </summary>
        private bool isStopTracking = false;

        #endregion

        #region Contructor
        public AppTrackingManager()
        {
        }
        #endregion

        #region Initialize
        public event Action OnInitialized;
        /// <summary>
        /// The config is not read. OnInitialized is raised only on the first call; later calls do
        /// nothing.
        /// </summary>
        public void Initialize(AppTrackingManagerConfig appTrackingManagerConfig)
        {
            if (!isInitialized)
            {
                isInitialized = true;

                if (OnInitialized != null)
                    OnInitialized();
            }
        }
        public bool IsInitialized()
        {
            return isInitialized;
        }
        #endregion

        #region Debug
        public void SetIsDebug(bool isDebug)
        {
            Log(string.Format("SetIsDebug -> isDebug : {0}", isDebug));
        }
        #endregion


        #region Deferred Deep Linking
        public void GetConversionData()
        {
            Log(string.Format("GetConversionData"));
        }
        #endregion

        #region Tracking
        public void TrackEvent(string eventName, string eventValue)
        {
            // Only isStopTracking is checked, not isInitialized.
            if (!isStopTracking)
            {
                Log(string.Format("TrackEvent -> eventName : {0} - eventValue : {1}", eventName, eventValue));
            }
            else
            {
                Log(string.Format("SDK disabled."));
            }
        }
        public void TrackRichEvent(string eventName, Dictionary<string, string> eventValues)
        {
            if (!isStopTracking)
            {
                StringBuilder messageBuilder = new StringBuilder("TrackRichEvent -> ");
                messageBuilder.AppendFormat("eventName : {0}", eventName);

                messageBuilder.Append(" - eventValues :");
                // Pairs keys and values by index; both collections enumerate in the same order.
                for (int i = 0; i < eventValues.Count; i++)
                {
                    messageBuilder.AppendFormat(" {0}={1}", eventValues.Keys.ElementAt(i), eventValues.Values.ElementAt(i));
                }

                Log(messageBuilder.ToString());
            }
            else
            {
                Log(string.Format("SDK disabled."));
            }
        }
        #endregion

        #region Disable
        /// <summary>
        /// Only logs; it does not change isStopTracking or any other state.
        /// </summary>
        public void SetDeviceTrackingDisabled(bool isDisabled)
        {
            Log(string.Format("SetDeviceTrackingDisabled -> isDisabled : {0}", isDisabled));
        }
        public void StopTracking(bool isStopTracking)
        {
            // Passing false turns tracking back on.
            this.isStopTracking = isStopTracking;

            Log(string.Format("StopTracking -> isStopTracking : {0}", isStopTracking));
        }
        #endregion

        void Log(string log)
        {
        }
    }
}
