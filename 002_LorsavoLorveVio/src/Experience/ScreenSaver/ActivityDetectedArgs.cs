/*
 * Event data reporting how long the app stayed idle before activity resumed.
 */
using System;

namespace Lorsavo.LorveVio.Experience.ScreenSaver
{
    public class ActivityDetectedArgs : EventArgs
    {
        /// <summary>
        /// Unscaled seconds from entering Idle until the detected activity.
        /// </summary>
        public float IdleDuration { get; internal set; }
    }
}
