// Stand-in for Unity's UnityEngine.Debug: every message is appended to a log file (Debug.logFile), never to the console.
using System;
using System.IO;

namespace UnityEngine
{

    public enum LogType { Error, Assert, Warning, Log, Exception }

    /// <summary>
    /// Unity's Debug also has LogFormat, Assert, DrawLine and more; this stub has only Log,
    /// LogWarning, LogError and LogException.
    /// </summary>
    public static class Debug
    {
        static readonly object gate = new object();

        /// <summary>Stand-in only: the file the messages go to, Player.log under Application.persistentDataPath.</summary>
        public static string logFile => Path.Combine(Application.persistentDataPath, "Player.log");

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
    }
}
