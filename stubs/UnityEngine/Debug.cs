// Stand-in for UnityEngine's Debug, LogType and StackTraceUtility: log lines to stdout (messages) and stderr (warnings, errors).
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public sealed class Debug
    {
        internal static void Write(LogType type, string message, Exception exception)
        {
            // Unlike Unity, no stack trace is printed, and Exception and Assert lines both start
            // with "Error:".
            if (type == LogType.Log) Console.Out.WriteLine(message);
            else if (type == LogType.Warning) Console.Error.WriteLine("Warning: " + message);
            else Console.Error.WriteLine("Error: " + (exception != null ? exception.ToString() : message));
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(LogType.Log, Text(message), null); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), null); }
        public static void LogError(object message) { Write(LogType.Error, Text(message), null); }
        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception);
        }
    }

    public class StackTraceUtility
    {
        public static string ExtractStackTrace() { return Environment.StackTrace; }
    }
}
