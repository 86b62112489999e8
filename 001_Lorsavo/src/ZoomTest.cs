/*
 * Logs each zoom gesture event on this object with its name, the frame count and State, so the
 * gesture's phases can be followed.
 */
using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Core.UnityUtils;

public class ZoomTest : MonoBehaviourWithLogger, IZoomGestureHandler {

    public void OnZoom(ZoomEventData eventData)
    {
        Log.Debug("OnZoom: " + gameObject.name + " frame: " + UnityEngine.Time.frameCount + " state: " + eventData.State);
    }
}
