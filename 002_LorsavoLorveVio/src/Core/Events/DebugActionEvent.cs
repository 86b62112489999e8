/*
 * Action event whose Invoke only writes a fixed debug message through a logger shared by all
 * instances.
 */
using System;
using UnityEngine;
using Lorsavo.LorveVio.Core.Logger;
using ILogger = Lorsavo.LorveVio.Core.Logger.ILogger;

namespace Lorsavo.LorveVio.Core.Events
{
    [Serializable]
    public class DebugActionEvent : IActionEvent
    {
        private static ILogger Log = LoggerFactory.GetLoggerForClass();

        public DebugActionEvent()
        {
        }

        public void Invoke()
        {
            Log.Debug("Invoke debug action");
        }
    }
}
