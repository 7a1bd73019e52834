// Stand-in for Unity's UnityEngine.Debug: every message is appended to a log file (Debug.logFile), never to the console.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static readonly object gate = new object();

        /// <summary>Stand-in only: the file the messages go to, Player.log under Application.persistentDataPath.</summary>
        public static string logFile => Path.Combine(Application.persistentDataPath, "Player.log");
        public static bool isDebugBuild => true;

        static void Write(LogType type, object message, Object context = null)
        {
            string line = $"{DateTime.Now:HH:mm:ss.fff} {type}: {message ?? "Null"}" + (context is null ? "" : $" ({context})") + Environment.NewLine;
            try { lock (gate) File.AppendAllText(logFile, line); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message, context);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        public static void LogException(Exception e, Object context) => Write(LogType.Exception, e, context);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
