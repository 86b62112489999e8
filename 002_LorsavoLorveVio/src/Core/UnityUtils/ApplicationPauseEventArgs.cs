/*
 * Event data telling whether the application was paused or resumed; the constructor sets it once.
 */
using System;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
    public class ApplicationPauseEventArgs : EventArgs
    {
        public ApplicationPauseEventArgs(bool isPaused)
        {
            IsPaused = isPaused;
        }

        public bool IsPaused { get; private set; }
    }
}
