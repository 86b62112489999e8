// Part of the stand-in for the Unity engine. Without cameras, canvases or colliders, a raycaster hits
// the objects below it whose RectTransform rect, placed by the transform, holds the screen point
// (screen pixels are world units, as on an overlay canvas); later objects in the hierarchy lie on top.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> active = new List<BaseRaycaster>();

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        public virtual int sortOrderPriority { get { return int.MinValue; } }

        internal void RaycastRects(PointerEventData eventData, List<RaycastResult> resultAppendList, Func<GameObject, bool> isTarget)
        {
            int depth = 0;
            foreach (RectTransform rectTransform in GetComponentsInChildren<RectTransform>())
            {
                depth++;
                Vector2 local = rectTransform.InverseTransformPoint(eventData.position);
                if (isTarget(rectTransform.gameObject) && rectTransform.rect.Contains(local))
                    resultAppendList.Add(new RaycastResult { gameObject = rectTransform.gameObject, module = this, depth = depth, index = resultAppendList.Count });
            }
        }

        void OnEnable() { active.Add(this); }

        void OnDisable() { active.Remove(this); }
    }
}
