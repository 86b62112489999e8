using System;

namespace Lorsavo.LorveVio.Experience.ScreenSaver
{
    /// <summary>
    /// Idle detected event arguments.
    /// </summary>
    public class IdleDetectedArgs : EventArgs
    {

    }
}
