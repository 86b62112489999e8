/*
 * Event data holding one header path entry, the type that PathItemClickedEvent passes to its
 * handlers.
 */
using System;

namespace Lorsavo.LorveVio.MLC.UI
{
    public class HeaderItemArgs : EventArgs
    {
        public HeaderItemArgs(HeaderItem item)
        {
            Item = item;
        }

        public HeaderItem Item { get; private set; }
    }
}
