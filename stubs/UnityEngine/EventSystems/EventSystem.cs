// Part of the stand-in for the Unity engine.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    // Each frame the current (first enabled) event system lets the first enabled input module on its
    // object process the input. RaycastAll asks every enabled raycaster and sorts the hits as Unity
    // does: higher sortOrderPriority of the raycaster first, then the higher depth.
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        [SerializeField] int m_DragThreshold = 10;

        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

        public BaseInputModule currentInputModule { get; private set; }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster raycaster in BaseRaycaster.active.ToArray())
                if (raycaster.IsActive()) raycaster.Raycast(eventData, raycastResults);
            raycastResults.Sort(RaycastComparer);
        }

        static int RaycastComparer(RaycastResult lhs, RaycastResult rhs)
        {
            if (lhs.module != rhs.module && lhs.module.sortOrderPriority != rhs.module.sortOrderPriority)
                return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
            if (lhs.depth != rhs.depth) return rhs.depth.CompareTo(lhs.depth);
            return lhs.index.CompareTo(rhs.index);
        }

        void OnEnable() { systems.Add(this); }

        void OnDisable() { systems.Remove(this); }

        void Update()
        {
            if (current != this) return;
            currentInputModule = null;
            foreach (BaseInputModule module in GetComponents<BaseInputModule>())
                if (module.IsActive()) { currentInputModule = module; break; }
            if (currentInputModule != null) currentInputModule.Process();
        }
    }
}
