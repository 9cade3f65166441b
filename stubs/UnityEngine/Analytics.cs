// Stand-in for UnityEngine.Analytics: keeps the values set and logs custom events.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0 }

    /// <summary>
    /// Nothing is sent here: SetUserId and SetUserBirthYear drop their value, and CustomEvent only
    /// logs, each always returning Ok. Unity Analytics reports these to its service.
    /// </summary>
    public static class Analytics
    {
        public static bool deviceStatsEnabled { get; set; } = true;

        public static AnalyticsResult SetUserId(string id) { return AnalyticsResult.Ok; }
        public static AnalyticsResult SetUserBirthYear(int birthYear) { return AnalyticsResult.Ok; }

        public static AnalyticsResult CustomEvent(string customEventName)
        {
            Debug.Log("Analytics.CustomEvent: " + customEventName);
            return AnalyticsResult.Ok;
        }
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var parts = new List<string>();
            if (eventData != null) foreach (var kv in eventData) parts.Add(kv.Key + "=" + kv.Value);
            Debug.Log("Analytics.CustomEvent: " + customEventName + " {" + string.Join(", ", parts) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
