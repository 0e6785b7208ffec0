using System.Linq;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

namespace DalraVo.TransportLayer.Development
{
    public class AnalyticManager : IAnalyticManager
    {
        #region Fields

        /// <summary>
        /// Set by EnableAnalytics and cleared by DisableAnalytics, but only IsEnabled reads it; no
        /// send or dimension method looks at this flag.
        /// </summary>
        private bool isEnabled = false;
        /// <summary>
        /// The one gate for every send and dimension method; it starts false and nothing in this
        /// class sets it back to false.
        /// </summary>
        private bool isInitialized = false;
        #endregion

        #region Contructor

        public AnalyticManager()
        {
        }
        #endregion


        #region Initialize
        /// <summary>
        /// Has no guard against repeat calls; a second call sets the flag again and logs again.
        /// </summary>
        public void Initialize()
        {
            isInitialized = true;
            Log("Initialized analytic services.");
        }
        public bool IsInitialized()
        {
            return isInitialized;
        }
        #endregion

        #region Analytics EnableDisable
        public void EnableAnalytics()
        {
            isEnabled = true;
        }
        public void DisableAnalytics()
        {
            isEnabled = false;
        }
        public bool IsEnabled()
        {
            return isEnabled;
        }
        #endregion


        //**** SEND EVENT SELECT PLATFORM
        public void SendEvent(string eventName, params AnalyticPlatform[] platforms)
        {
            // Until Initialize runs, this overload and all the others return without building
            // anything.
            if (isInitialized)
            {
                string platformsList = string.Empty;
                foreach (AnalyticPlatform platform in platforms)
                {
                    // Each name is followed by a comma, so platforms A and B give "A,B,", and no
                    // platforms gives an empty string.
                    platformsList += platform.ToString() + ",";
                }

                Log(string.Format("SendEvent -> eventName : {0} - platforms : {1}", eventName, platformsList));
            }
        }

        //**** SEND EVENT WITH VALUE
        public void SendEvent(string eventName, float value)
        {
            if (isInitialized)
            {
                Log(string.Format("SendEvent -> eventName : {0} - value : {1}", eventName, value));
            }
        }

        //**** SEND EVENT WITH AFTER NEW ARCHITECTURE
        public void SendEvent(string label, Dictionary<string, object> parameters)
        {
            if (isInitialized)
            {
                StringBuilder messageBuilder = new StringBuilder("SendEvent -> ");

                messageBuilder.AppendFormat("label : {0}", label);
                messageBuilder.Append(" - parameters :");

                // Each ElementAt call enumerates the collection again from the start. Keys and
                // Values enumerate in the same order, so index i names one entry. A null value
                // makes GetType throw NullReferenceException.
                for (int i = 0; i < parameters.Count; i++)
                {
                    // The type tests are exact, so values such as short, bool or decimal fall
                    // through to the error branch. The three accepted branches append the same
                    // text.
                    if (parameters.Values.ElementAt(i).GetType() == typeof(string))
                    {
                        messageBuilder.AppendFormat(" {0}", parameters.Values.ElementAt(i).ToString());
                    }
                    else if (parameters.Values.ElementAt(i).GetType() == typeof(float) || parameters.Values.ElementAt(i).GetType() == typeof(double))
                    {
                        messageBuilder.AppendFormat(" {0}", parameters.Values.ElementAt(i).ToString());
                    }
                    else if (parameters.Values.ElementAt(i).GetType() == typeof(int) || parameters.Values.ElementAt(i).GetType() == typeof(long))
                    {
                        messageBuilder.AppendFormat(" {0}", parameters.Values.ElementAt(i).ToString());
                    }
                    else
                    {
                        // An unsupported entry is reported and left out, but the loop goes on and
                        // the message is still passed to Log.
                        Debug.LogError("SendEvent - Parameter type must be string, float, double, int, long");
                    }
                }

                Log(messageBuilder.ToString());
            }
        }
        public void SendEvent(string label, Dictionary<string, object> parameters, float value)
        {
            if (isInitialized)
            {
                // Unlike the two-argument overload, this one writes one "key : value" line per
                // parameter and puts the value on a final line.
                StringBuilder messageBuilder = new StringBuilder("SendEvent ->\n");

                messageBuilder.AppendFormat("label : {0}\n", label);
                messageBuilder.Append("parameters :\n");

                for (int i = 0; i < parameters.Count; i++)
                {
                    if (parameters.Values.ElementAt(i).GetType() == typeof(string))
                    {
                        messageBuilder.AppendFormat(" {0} : {1}\n", parameters.Keys.ElementAt(i).ToString(), parameters.Values.ElementAt(i).ToString());
                    }
                    else if (parameters.Values.ElementAt(i).GetType() == typeof(float) || parameters.Values.ElementAt(i).GetType() == typeof(double))
                    {
                        messageBuilder.AppendFormat(" {0} : {1}\n", parameters.Keys.ElementAt(i).ToString(), parameters.Values.ElementAt(i).ToString());
                    }
                    else if (parameters.Values.ElementAt(i).GetType() == typeof(int) || parameters.Values.ElementAt(i).GetType() == typeof(long))
                    {
                        messageBuilder.AppendFormat(" {0} : {1}\n", parameters.Keys.ElementAt(i).ToString(), parameters.Values.ElementAt(i).ToString());
                    }
                    else
                    {
                        // The key is added to the error text so the rejected entry can be found.
                        Debug.LogError("SendEvent with Value - Parameter type must be string, float, double, int, long : " + parameters.Keys.ElementAt(i).ToString());
                    }
                }

                messageBuilder.AppendFormat("value : {0}", value);

                Log(messageBuilder.ToString());
            }
        }


        //**** SET CUSTOM DIMENSION
        public void SetCustomDimension(string label, int value, Dictionary<string, int> dimension)
        {
            if (isInitialized)
            {
                StringBuilder messageBuilder = new StringBuilder("SetCustomDimension -> ");

                messageBuilder.AppendFormat("label : {0}", label);
                messageBuilder.AppendFormat(" - value : {0}", value);

                messageBuilder.Append(" - dimension :");
                for (int i = 0; i < dimension.Count; i++)
                {
                    messageBuilder.AppendFormat(" {0}", dimension.Keys.ElementAt(i));
                }

                // The bucket search expects the dictionary to enumerate its values in ascending
                // order. An empty dictionary makes ElementAt(Count - 1) throw
                // ArgumentOutOfRangeException. With A=0, B=10, C=50, a value of 60 is above the
                // last threshold and reports C.
                if (value > dimension.Values.ElementAt(dimension.Count - 1))
                {
                    messageBuilder.AppendFormat("closestDimension : {0}", dimension.Keys.ElementAt(dimension.Count - 1));
                }
                else
                {
                    // The search finds the first threshold greater than value and reports the key
                    // before it. With A=0, B=10, C=50 and value 30, it stops at i=2 (30 < 50) and
                    // reports B. A value of exactly 50 matches no branch, so no closestDimension
                    // is appended.
                    for (int i = 0; i < dimension.Count; i++)
                    {
                        if (value < dimension.Values.ElementAt(i))
                        {
                            if (i > 0)
                            {
                                messageBuilder.AppendFormat("closestDimension : {0}", dimension.Keys.ElementAt(i - 1));
                            }
                            else
                            {
                                // A value below the first threshold, such as -5 with a first
                                // threshold of 0, stops at i=0 and belongs to no bucket.
                                messageBuilder.Append(" - Dont Send");
                            }
                            break;
                        }
                    }
                }

                Log(messageBuilder.ToString());
            }
        }
        /// <summary>
        /// Uses the same bucket search as SetCustomDimension, with the same ordering and non-empty
        /// preconditions, but has no label.
        /// </summary>
        public void SetCustomDimension01(int value, Dictionary<string, int> dimension)
        {
            if (isInitialized)
            {
                StringBuilder messageBuilder = new StringBuilder("SetCustomDimension01 -> ");

                messageBuilder.AppendFormat("value : {0}", value);

                messageBuilder.Append(" - dimension :");
                for (int i = 0; i < dimension.Count; i++)
                {
                    messageBuilder.AppendFormat(" {0}", dimension.Keys.ElementAt(i));
                }

                if (value > dimension.Values.ElementAt(dimension.Count - 1))
                {
                    messageBuilder.AppendFormat("closestDimension : {0}", dimension.Keys.ElementAt(dimension.Count - 1));
                }
                else
                {
                    for (int i = 0; i < dimension.Count; i++)
                    {
                        if (value < dimension.Values.ElementAt(i))
                        {
                            if (i > 0)
                            {
                                messageBuilder.AppendFormat("closestDimension : {0}", dimension.Keys.ElementAt(i - 1));
                            }
                            else
                            {
                                messageBuilder.Append(" - Dont Send");
                            }
                            break;
                        }
                    }
                }

                Log(messageBuilder.ToString());
            }
        }
        /// <summary>
        /// Uses the same bucket search again; only the message prefix differs.
        /// </summary>
        public void SetCustomDimension02(int value, Dictionary<string, int> dimension)
        {
            if (isInitialized)
            {
                StringBuilder messageBuilder = new StringBuilder("SetCustomDimension02 -> ");

                messageBuilder.AppendFormat("value : {0}", value);

                messageBuilder.Append(" - dimension :");
                for (int i = 0; i < dimension.Count; i++)
                {
                    messageBuilder.AppendFormat(" {0}", dimension.Keys.ElementAt(i));
                }

                if (value > dimension.Values.ElementAt(dimension.Count - 1))
                {
                    messageBuilder.AppendFormat("closestDimension : {0}", dimension.Keys.ElementAt(dimension.Count - 1));
                }
                else
                {
                    for (int i = 0; i < dimension.Count; i++)
                    {
                        if (value < dimension.Values.ElementAt(i))
                        {
                            if (i > 0)
                            {
                                messageBuilder.AppendFormat("closestDimension : {0}", dimension.Keys.ElementAt(i - 1));
                            }
                            else
                            {
                                messageBuilder.Append(" - Dont Send");
                            }
                            break;
                        }
                    }
                }
                Log(messageBuilder.ToString());
            }
        }
        /// <summary>
        /// Runs the same bucket search, then appends a second result chosen by absolute distance.
        /// </summary>
        public void SetCustomDimension03(int value, Dictionary<string, int> dimension)
        {
            if (isInitialized)
            {
                StringBuilder messageBuilder = new StringBuilder("SetCustomDimension03 -> ");

                messageBuilder.AppendFormat("value : {0}", value);

                messageBuilder.Append(" - dimension :");
                for (int i = 0; i < dimension.Count; i++)
                {
                    messageBuilder.AppendFormat(" {0}", dimension.Keys.ElementAt(i));
                }

                if (value > dimension.Values.ElementAt(dimension.Count - 1))
                {
                    messageBuilder.AppendFormat("closestDimension : {0}", dimension.Keys.ElementAt(dimension.Count - 1));
                }
                else
                {
                    for (int i = 0; i < dimension.Count; i++)
                    {
                        if (value < dimension.Values.ElementAt(i))
                        {
                            if (i > 0)
                            {
                                messageBuilder.AppendFormat("closestDimension : {0}", dimension.Keys.ElementAt(i - 1));
                            }
                            else
                            {
                                messageBuilder.Append(" - Dont Send");
                            }
                            break;
                        }
                    }
                }

                // OrderBy is a stable sort, so on a tie the entry enumerated first wins. With A=0,
                // B=10, C=50 and value 30, the distances are 30, 20 and 20, which gives B. An
                // empty dictionary makes First throw InvalidOperationException.
                string nearestGateName = dimension.OrderBy(n => (Mathf.Abs(value - n.Value))).First().Key;

                messageBuilder.AppendFormat("closestDimension : {0}", nearestGateName);

                Log(messageBuilder.ToString());
            }
        }

        //**** SET USER PROPERTY
        public void SetUserProperty(string propertyLabel, int value, List<int> valueList)
        {
            if (isInitialized)
            {
                StringBuilder messageBuilder = new StringBuilder("SetUserProperty -> ");

                messageBuilder.AppendFormat("propertyLabel : {0}", propertyLabel);
                messageBuilder.AppendFormat(" - value : {0}", value);

                messageBuilder.Append(" - valueList :");
                for (int i = 0; i < valueList.Count; i++)
                {
                    messageBuilder.AppendFormat(" {0}", valueList[i]);
                }

                // The list must be ascending and non-empty; an empty list makes valueList[-1]
                // throw ArgumentOutOfRangeException. With [0, 10, 50] and value 30, the loop
                // reports 10, and 60 reports 50.
                if (value > valueList[valueList.Count - 1])
                {
                    messageBuilder.AppendFormat(" - Sended Value : {0}", valueList[valueList.Count - 1]);
                }
                else
                {
                    for (int i = 0; i < valueList.Count; i++)
                    {
                        if (value < valueList[i])
                        {
                            if (i > 0)
                            {
                                messageBuilder.AppendFormat(" - Sended Value : {0}", valueList[i - 1]);
                            }
                            else
                            {
                                messageBuilder.Append(" - Dont Send");
                            }
                            break;
                        }
                    }
                }

                // Returns the last element that is not greater than value, or 0 when none is. With
                // [0, 10, 50], value 50 gives 50 here even though the loop above reports nothing,
                // and value -5 gives 0 while the loop reports "Dont Send".
                int closestValue = valueList.LastOrDefault(n => n <= value);
                messageBuilder.AppendFormat("closestValue : {0}", closestValue);

                Log(messageBuilder.ToString());
            }
        }
        public void SetUserProperty(string propertyLabel, string value)
        {
            if (isInitialized)
            {
                StringBuilder messageBuilder = new StringBuilder("SetUserProperty -> ");

                messageBuilder.AppendFormat("propertyLabel : {0}", propertyLabel);
                messageBuilder.AppendFormat(" - value : {0}", value);

                Log(messageBuilder.ToString());
            }
        }

        /// <summary>
        /// The body is empty, so the messages built by the methods above end here with no output.
        /// </summary>
        void Log(string log)
        {

        }

        /// <summary>
        /// Has an empty body; a pause or resume does not change any state.
        /// </summary>
        public void OnApplicationPause(bool paused)
        {
        }
    }
}
