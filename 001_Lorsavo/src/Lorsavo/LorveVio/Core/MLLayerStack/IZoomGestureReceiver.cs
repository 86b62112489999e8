/*
 * A receiver first reports whether it accepts a zoom, then handles it.
 */
using Lorsavo.LorveVio.Core.InputController;

namespace Lorsavo.LorveVio.Core.MLLayerStack
{
    public interface IZoomGestureReceiver
    {
        bool CanConsumeZoom(ZoomEventData eventData);
        bool OnZoom(ZoomEventData eventData);
    }
}
