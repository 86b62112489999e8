/*
 * Event data carrying the screen orientation reported with a screen change; it is set once in the
 * constructor and read-only afterwards.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
    public class ScreenEventArgs : EventArgs
    {
        public ScreenEventArgs(ScreenOrientation orientation)
        {
            Orientation = orientation;
        }

        public ScreenOrientation Orientation { get; private set; }
    }
}
