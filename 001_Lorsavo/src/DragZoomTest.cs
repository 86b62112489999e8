/*
 * Receives both zoom and drag gestures on one object, logging its name on zoom and only the
 * LocalDelta on drag.
 */
using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Core.UnityUtils;

public class DragZoomTest : MonoBehaviourWithLogger, IZoomGestureHandler, IDragGestureHandler
{
    public void OnZoom(ZoomEventData eventData)
    {
        Log.Debug("Zoom: " + gameObject.name);
    }

    public void OnDrag(DragEventData eventData)
    {
        Log.Debug("OnDrag: " + eventData.LocalDelta);
    }
}
