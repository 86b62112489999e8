/*
 * Event data holding a bookmark time, the type that the footer's VideoBookmarkEvent passes.
 */
using System;

namespace Lorsavo.LorveVio.MLC.UI
{
    public class VideoBookmarkEventArgs : EventArgs
    {
        public VideoBookmarkEventArgs(float time)
        {
            Time = time;
        }

        public float Time { get; private set; }
    }
}
