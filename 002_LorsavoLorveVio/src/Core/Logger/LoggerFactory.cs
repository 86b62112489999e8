using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Lorsavo.LorveVio.Core.Logger
{
    public static class LoggerFactory
    {
        /// <summary>
        /// Returns a logger named after the class whose code calls this method (also from a static
        /// field initializer or a static constructor).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILogger GetLoggerForClass()
        {
            var method = new StackFrame(1, false).GetMethod();
            return GetLogger(method != null ? method.DeclaringType : typeof(LoggerFactory));
        }

        public static ILogger GetLogger(string name)
        {
            return new UnityLogger(name);
        }

        public static ILogger GetLogger(Type type)
        {
            return GetLogger(type.Name);
        }

        public static ILogger GetLogger<T>()
        {
            return GetLogger(typeof(T));
        }
    }
}
