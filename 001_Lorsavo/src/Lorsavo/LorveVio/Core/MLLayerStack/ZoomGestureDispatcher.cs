/*
 * Hands a layer's zoom gestures to the receivers registered with it. A layer that does not zoom
 * removes them all.
 */
using System.Collections.Generic;

namespace Lorsavo.LorveVio.Core.MLLayerStack
{
    public class ZoomGestureDispatcher
    {
        private readonly List<IZoomGestureReceiver> receivers = new List<IZoomGestureReceiver>();

        public void RemoveAllReceivers()
        {
            receivers.Clear();
        }
    }
}
