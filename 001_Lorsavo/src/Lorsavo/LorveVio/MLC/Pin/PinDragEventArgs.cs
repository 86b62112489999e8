/*
 * Event data for dragging a pin; it holds no values.
 */
using System;

namespace Lorsavo.LorveVio.MLC.Pin
{
    public class PinDragEventArgs : EventArgs
    {
    }
}
