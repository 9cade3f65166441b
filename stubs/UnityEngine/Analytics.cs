// Stand-in for UnityEngine.Analytics: keeps the values set and logs custom events.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2 }
    public enum Gender { Male = 0, Female = 1, Unknown = 2 }

    public static class Analytics
    {
        public static bool enabled { get; set; } = true;
        public static bool deviceStatsEnabled { get; set; } = true;
        public static bool limitUserTracking { get; set; }
        public static string userId { get; private set; }
        public static int userBirthYear { get; private set; }
        public static Gender userGender { get; private set; } = Gender.Unknown;

        public static AnalyticsResult SetUserId(string id) { userId = id; return AnalyticsResult.Ok; }
        public static AnalyticsResult SetUserBirthYear(int birthYear) { userBirthYear = birthYear; return AnalyticsResult.Ok; }
        public static AnalyticsResult SetUserGender(Gender gender) { userGender = gender; return AnalyticsResult.Ok; }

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
        public static AnalyticsResult CustomEvent(string customEventName, Vector3 position)
        {
            Debug.Log("Analytics.CustomEvent: " + customEventName + " " + position);
            return AnalyticsResult.Ok;
        }
    }
}
