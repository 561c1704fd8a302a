using System.Linq;
using UnityEngine;

namespace KWAnalytics.Analytics
{
    /// <summary>
    /// Sends analytics events. There is no analytics backend in this build: each event is written to the log
    /// as one line.
    /// </summary>
    public class AnalyticsHandler
    {
        public class Param
        {
            public readonly string name;
            public readonly object value;

            public Param(string name, object value)
            {
                this.name = name;
                this.value = value;
            }
        }

        public void SendEvent(string eventName, string key, string value)
        {
            SendEvent(eventName, new Param(key, value));
        }

        public void SendEvent(string eventName, params Param[] parameters)
        {
            Debug.Log(("Analytics: " + eventName + " " + string.Join(", ", parameters.Select(p => p.name + "=" + p.value))).TrimEnd());
        }
    }
}
