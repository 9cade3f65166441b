// Stand-in for UnityEngine.Application, RuntimePlatform and Screen: paths and version come from environment variables.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android = 11
    }

    public static class Application
    {
        static string Setting(string variable, string fallbackFolder)
        {
            var v = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(v) ? Path.Combine(Directory.GetCurrentDirectory(), fallbackFolder) : v;
        }

        public static string persistentDataPath { get { return Setting("UNITY_PERSISTENT_DATA_PATH", "persistent"); } }
        public static string streamingAssetsPath { get { return Setting("UNITY_STREAMING_ASSETS_PATH", "data"); } }
        public static string temporaryCachePath { get { return Setting("UNITY_TEMPORARY_CACHE_PATH", "cache"); } }
        /// <summary>
        /// This is always Android, whatever the host. Unity gives the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string version
        {
            get { var v = Environment.GetEnvironmentVariable("UNITY_APP_VERSION"); return string.IsNullOrEmpty(v) ? "1.0.0" : v; }
        }
        public static string identifier { get { return "com.standin.game"; } }

        /// <summary>
        /// This only logs. Unity opens the URL with the device's handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
    }
}
