// Part of the stand-in for the Unity engine.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
    // Prints "[Log] msg" / "[Warning] msg" / "[Error] msg" lines and raises Application.logMessageReceived;
    // messages from other threads reach the event on the main thread at the next frame, as in Unity.
    public static class Debug
    {
        static readonly List<string[]> queued = new List<string[]>();
        static readonly object consoleLock = new object();

        public static void Log(object message) { Write(LogType.Log, Text(message), null); }
        /// <summary>
        /// The context object is ignored in this stub, unlike Unity, where the editor console uses
        /// it to point at and highlight that object. The same holds for every other overload here
        /// that takes a context.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), null); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, Text(message), null); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        static void LogAssertion(object message) { Write(LogType.Assert, Text(message), null); }

        [Conditional("UNITY_ASSERTIONS")]
        public static void Assert(bool condition) { if (!condition) LogAssertion("Assertion failed"); }
        [Conditional("UNITY_ASSERTIONS")]
        public static void Assert(bool condition, object message) { if (!condition) LogAssertion(message); }
        [Conditional("UNITY_ASSERTIONS")]
        public static void Assert(bool condition, string message) { if (!condition) LogAssertion(message); }

        /// <summary>
        /// All DrawLine and DrawRay overloads have empty bodies in this stub and draw nothing,
        /// unlike Unity, which shows the lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        static string Prefix(LogType type)
        {
            switch (type)
            {
                case LogType.Log: return "[Log] ";
                case LogType.Warning: return "[Warning] ";
                default: return "[Error] ";
            }
        }

        static void Write(LogType type, string message, string stackTrace)
        {
            if (stackTrace == null) stackTrace = type == LogType.Log ? "" : new StackTrace(2, false).ToString();
            lock (consoleLock)
            {
                try
                {
                    Console.Out.WriteLine(Prefix(type) + message);
                    if (type == LogType.Exception && stackTrace.Length > 0) Console.Out.WriteLine(stackTrace.TrimEnd());
                }
                catch (NotSupportedException) { } // the console is already closed while the process ends (a finalizer's log)
                catch (ObjectDisposedException) { }
            }
            if (Host.IsMainThread) Application.RaiseLog(message, stackTrace, type);
            else lock (queued) queued.Add(new[] { message, stackTrace, ((int)type).ToString() });
        }

        internal static void FlushQueued()
        {
            string[][] items;
            lock (queued) { items = queued.ToArray(); queued.Clear(); }
            foreach (string[] item in items) Application.RaiseLog(item[0], item[1], (LogType)int.Parse(item[2]));
        }
    }
}
