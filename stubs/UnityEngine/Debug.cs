// Stand-in for the Unity engine: Debug, logging to standard output and Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static void Write(LogType type, string message, string stack)
        {
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
            Console.WriteLine(prefix + message);
            Application.RaiseLog(message, stack ?? "", type);
        }

        public static void Log(object message) { Write(LogType.Log, Text(message), null); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), null); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }
        public static void LogError(object message) { Write(LogType.Error, Text(message), null); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }
        // The stack trace goes to standard error, so standard output stays what the game logs.
        internal static void LogException(Exception e)
        {
            Console.Error.WriteLine(e);
            // Log listeners get the exception as type name, colon and message, with its stack
            // trace. Unlike Unity's public LogException, this one is internal, so game code cannot
            // call it.
            Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace);
        }

        // Lines are drawn only in the editor's scene view.
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
