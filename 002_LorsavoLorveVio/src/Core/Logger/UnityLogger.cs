/*
 * Writes a named logger's messages to the Unity console through UnityEngine.Debug. A message that
 * reaches a logger while another logger message is being written on the same thread (as when a
 * handler of Application.logMessageReceived forwards the console to a logger) is dropped, because
 * the console already shows it; so forwarding never loops.
 */
using System;

namespace Lorsavo.LorveVio.Core.Logger
{
    public class UnityLogger : ILogger
    {
        [ThreadStatic]
        static bool isWriting;

        public UnityLogger(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public void Debug(string message) { Write(UnityEngine.LogType.Log, "DEBUG", message); }
        public void DebugFormat(string format, params object[] args) { Debug(Format(format, args)); }
        public void Info(string message) { Write(UnityEngine.LogType.Log, "INFO", message); }
        public void Info(string message, Exception exception) { Info(message + "\n" + exception); }
        public void InfoFormat(string format, params object[] args) { Info(Format(format, args)); }
        public void Warn(string message) { Write(UnityEngine.LogType.Warning, "WARN", message); }
        public void WarnFormat(string format, params object[] args) { Warn(Format(format, args)); }
        public void Error(string message) { Write(UnityEngine.LogType.Error, "ERROR", message); }
        public void Error(string message, Exception exception) { Error(message + "\n" + exception); }
        public void ErrorFormat(string format, params object[] args) { Error(Format(format, args)); }

        static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }

        void Write(UnityEngine.LogType type, string level, string message)
        {
            if (isWriting)
            {
                return;
            }

            isWriting = true;
            try
            {
                var text = string.Format("{0} [{1}] {2}", level, Name, message);
                switch (type)
                {
                    case UnityEngine.LogType.Error:
                        UnityEngine.Debug.LogError(text);
                        break;
                    case UnityEngine.LogType.Warning:
                        UnityEngine.Debug.LogWarning(text);
                        break;
                    default:
                        UnityEngine.Debug.Log(text);
                        break;
                }
            }
            finally
            {
                isWriting = false;
            }
        }
    }
}
