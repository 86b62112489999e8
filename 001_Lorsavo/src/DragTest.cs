/*
 * Logs each drag gesture event on this object with its name, the frame count and State, so the
 * gesture's phases can be followed.
 */
using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Core.UnityUtils;

public class DragTest : MonoBehaviourWithLogger, IDragGestureHandler
{
    public void OnDrag(DragEventData eventData)
    {
        Log.Debug("OnDrag: " + gameObject.name + " frame: " + UnityEngine.Time.frameCount + " state: " + eventData.State);
    }
}
