/*
 * Counts app sessions and consecutive play days in PlayerPrefs. Start counts the first session,
 * and returning from a pause of 60 seconds or more counts another. Each increment runs the day
 * calculation and then raises OnSessionCountChanged. Stored dates use UTC and the invariant
 * culture, while the pause timer uses local time.
 */
using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public class SessionCounter
    {
        public static Action OnSessionCountChanged;

        /// <summary>
        /// Local time of the most recent pause; it is compared only after Start has set started.
        /// </summary>
        static DateTime pauseTime;
        static bool started;

        public static int SessionCount
        {
            get
            {
                return PlayerPrefs.GetInt("AppSessionCount", 0);
            }
            private set
            {
                PlayerPrefs.SetInt("AppSessionCount", value);

                DayCountCalculation();

                if(OnSessionCountChanged != null)
                    OnSessionCountChanged();
            }
        }

        public static string LastSessionDate
        {
            get
            {
                return PlayerPrefs.GetString("LastSessionDate", "None");
            }
            private set
            {
                PlayerPrefs.SetString("LastSessionDate", value);
            }
        }

        public static int ConsecutiveDayCount
        {
            get
            {
                return PlayerPrefs.GetInt("ConsecutiveDayCount", 0);
            }
            private set
            {
                PlayerPrefs.SetInt("ConsecutiveDayCount", value);
            }
        }


        public static void DayCountCalculation()
        {
            // On the first run this stores now, so the check below sees the same day and leaves
            // the count as it is.
            if(LastSessionDate == "None")
            {
                LastSessionDate = DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture);
                
            }
            
            // Only a later calendar day changes anything. A 1-day gap adds one to the count; a
            // 3-day gap gives 3, which is not 1, so the count resets to 0.
            if (DateTime.UtcNow.Date > (Convert.ToDateTime(LastSessionDate, System.Globalization.CultureInfo.InvariantCulture)).Date)
            {
                ConsecutiveDayCount = (DateTime.UtcNow.Date - Convert.ToDateTime(LastSessionDate, System.Globalization.CultureInfo.InvariantCulture).Date).Days == 1 ? ConsecutiveDayCount + 1 : 0;
                // Updated only when the day changes, so repeated sessions on the same day keep the
                // stored date.
                LastSessionDate = DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public static void Start()
        {
            started = true;
            SessionCount++;
        }

        public static void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                pauseTime = DateTime.Now;
            }
            else if (started)
            {
                // A shorter pause resumes the same session without counting a new one.
                if ((DateTime.Now - pauseTime).TotalSeconds >= 60)
                {
                    SessionCount++;
                }
            }
        }
    }
}
