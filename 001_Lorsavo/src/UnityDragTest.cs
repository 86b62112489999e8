/*
 * Logs Unity EventSystem drag callbacks on this object by name, for comparison with the
 * gesture-based drag handlers.
 */
using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine.EventSystems;

public class UnityDragTest : MonoBehaviourWithLogger, IDragHandler
{
    public void OnDrag(PointerEventData eventData)
    {
        Log.Debug("OnDrag: " + gameObject.name);
    }
}
