using System;

namespace Lorsavo.LorveVio.Experience.Tracker
{
    /// <summary>
    /// Asked each frame a target is lost: a handler may forbid the target becoming inactive.
    /// </summary>
    public class TargetObserverArgs : EventArgs
    {
        public float TargetLostStartTime { get; set; }

        public bool IsTargetLostAllowed { get; set; }
    }
}
