// Part of the stand-in for the Unity engine. Hits every object below it with a RectTransform (see BaseRaycaster).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class PhysicsRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            RaycastRects(eventData, resultAppendList, go => true);
        }
    }
}
