// Stand-in for the analytics services' backends: writes each tracked event and its parameters to the log.
using System.Collections.Generic;
using AFramework.Analytics;
using UnityEngine;

namespace Stickman.Manager
{
    public class LogAnalytic : IAnalytic
    {
        public void Init()
        {
            Debug.Log("Analytics: init");
        }

        public void TrackEvent(string eventName)
        {
            Debug.Log("Analytics: " + eventName);
        }

        public void TrackEvent(string eventName, Dictionary<string, object> parameters)
        {
            var text = eventName;
            foreach (var item in parameters)
            {
                text += " " + item.Key + "=" + item.Value;
            }
            Debug.Log("Analytics: " + text);
        }
    }
}
