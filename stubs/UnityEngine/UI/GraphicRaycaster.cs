// Part of the stand-in for the Unity engine. Hits the Graphics below it that are raycast targets (see BaseRaycaster).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            RaycastRects(eventData, resultAppendList, go =>
            {
                var graphic = go.GetComponent<Graphic>();
                return graphic != null && graphic.raycastTarget && graphic.IsActive();
            });
        }
    }
}
