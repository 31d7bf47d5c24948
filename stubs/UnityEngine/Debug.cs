// Stand-in for UnityEngine.Debug: prints the log to the console.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Each log call first notifies logged subscribers, then prints to the console with a type
    /// prefix, except for plain logs.
    /// </summary>
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static event Action<string, LogType> logged;

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            logged?.Invoke(text, type);
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.WriteLine(prefix + text);
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }
    }
}
