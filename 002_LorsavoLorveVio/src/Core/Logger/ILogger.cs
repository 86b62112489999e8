/*
 * Declares a named logger with four levels; each level takes a plain message or a format string
 * with arguments, and Info and Error also take an exception.
 */
using System;

namespace Lorsavo.LorveVio.Core.Logger
{
    public interface ILogger
    {
        string Name { get; }

        void Debug(string message);
        void DebugFormat(string format, params object[] args);
        void Info(string message);
        void Info(string message, Exception exception);
        void InfoFormat(string format, params object[] args);
        void Warn(string message);
        void WarnFormat(string format, params object[] args);
        void Error(string message);
        void Error(string message, Exception exception);
        void ErrorFormat(string format, params object[] args);
    }
}
