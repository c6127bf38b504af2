// Stand-in for the game engine (UnityEngine): the engine's log, written to the console and handed
// to the callbacks registered with Application.RegisterLogCallback.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Writes each message to the process console, prefixed with its log type except for plain logs
    /// and followed by the stack trace only for exceptions, then passes it to Application.RaiseLog.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        /// <summary>A player built for release, as the game ships.</summary>
        public static bool isDebugBuild => false;

        public static void Log(object message) => Write(LogType.Log, message, null);

        public static void Log(object message, Object context) => Write(LogType.Log, message, context);

        public static void LogWarning(object message) => Write(LogType.Warning, message, null);

        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);

        public static void LogError(object message) => Write(LogType.Error, message, null);

        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);

        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
        {
            Emit(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", () => exception.StackTrace ?? string.Empty, context);
        }

        /// <summary>Draws in the scene view only; the player has none.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }

        private static void Write(LogType type, object message, Object context) =>
            Emit(type, message is null ? "Null" : message.ToString(), () => Environment.StackTrace, context);

        private static void Emit(LogType type, string condition, Func<string> stackTrace, Object context)
        {
            var prefix = type == LogType.Log ? string.Empty : type + ": ";
            Console.WriteLine(prefix + condition);
            if (type == LogType.Exception) Console.WriteLine(stackTrace());
            Application.RaiseLog(condition, stackTrace, type);
        }
    }
}
