/*
 * Event data holding an icon's index, the type that the footer's IconClickedEvent passes.
 */
using System;

namespace Lorsavo.LorveVio.MLC.UI
{
    public class IconEventArgs : EventArgs
    {
        public IconEventArgs(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }
    }
}
