/*
 * Hands a layer's zoom gestures to the receivers registered with it. A layer that does not zoom
 * removes them all.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.InputController;

namespace Lorsavo.LorveVio.Core.MLLayerStack
{
    public class ZoomGestureDispatcher
    {
        private readonly List<IZoomGestureReceiver> receivers = new List<IZoomGestureReceiver>();

        public void AddReceiver(IZoomGestureReceiver receiver)
        {
            receivers.Add(receiver);
        }

        public void RemoveAllReceivers()
        {
            receivers.Clear();
        }

        /// <summary>
        /// Gives the zoom to the first receiver that can consume it; false if none did.
        /// </summary>
        public bool OnZoom(ZoomEventData eventData)
        {
            foreach (IZoomGestureReceiver receiver in receivers)
            {
                if (receiver.CanConsumeZoom(eventData))
                {
                    return receiver.OnZoom(eventData);
                }
            }
            return false;
        }
    }
}
