// Stand-in for UnityEngine.Debug and UnityException: log lines go to standard output.
using System;

namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        public static ILogger logger { get; } = new Logger();

        static void Write(string prefix, object message)
        {
            if (!logger.logEnabled) return;
            Console.Out.WriteLine(prefix + (message ?? "Null"));
        }

        public static void Log(object message) { Write("", message); }
        /// <summary>
        /// The context object is ignored; Unity uses it to highlight that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void LogException(Exception exception, Object context) { Write("Exception: ", exception); }
        /// <summary>
        /// Does nothing here, while Unity pauses the editor.
        /// </summary>
        public static void Break() { }
        public static void DebugBreak() { }
        public static void ClearDeveloperConsole() { }
        /// <summary>
        /// Nothing is drawn, while Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
