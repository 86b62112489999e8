// Part of the stand-in for the Unity engine. Touches, or else the left mouse button, sent as pointer
// down/up/click and begin-drag/drag/end-drag events as Unity's module does (no enter/exit, drop,
// scroll or keyboard navigation).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class StandaloneInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;

        readonly Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

        // Returns true when the data was created.
        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (!m_PointerData.TryGetValue(id, out data) && create)
            {
                data = new PointerEventData(eventSystem) { pointerId = id };
                m_PointerData.Add(id, data);
                return true;
            }
            return false;
        }

        public override void Process()
        {
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch touch = Input.GetTouch(i);
                    bool released = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
                    PointerEventData pointer = UpdatePointer(touch.fingerId, touch.position, touch.phase == TouchPhase.Began);
                    ProcessPress(pointer, touch.phase == TouchPhase.Began, released);
                    if (released) m_PointerData.Remove(touch.fingerId);
                    else ProcessDrag(pointer);
                }
            }
            else
            {
                PointerEventData pointer = UpdatePointer(kMouseLeftId, Input.mousePosition, false);
                ProcessPress(pointer, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
                ProcessDrag(pointer);
            }
        }

        PointerEventData UpdatePointer(int id, Vector2 position, bool pressed)
        {
            PointerEventData pointer;
            if (GetPointerData(id, out pointer, true)) pointer.position = position;
            pointer.delta = pressed ? Vector2.zero : position - pointer.position;
            pointer.position = position;
            eventSystem.RaycastAll(pointer, m_RaycastResultCache);
            // The first raycast result is used as it stands, while Unity's module takes the first
            // result that has a GameObject (FindFirstRaycast).
            pointer.pointerCurrentRaycast = m_RaycastResultCache.Count > 0 ? m_RaycastResultCache[0] : new RaycastResult();
            m_RaycastResultCache.Clear();
            return pointer;
        }

        void ProcessPress(PointerEventData pointer, bool pressed, bool released)
        {
            GameObject current = pointer.pointerCurrentRaycast.gameObject;
            if (pressed)
            {
                pointer.eligibleForClick = true;
                pointer.delta = Vector2.zero;
                pointer.dragging = false;
                pointer.useDragThreshold = true;
                pointer.pressPosition = pointer.position;
                pointer.pointerPressRaycast = pointer.pointerCurrentRaycast;
                // Unlike Unity's module, a press here does not update the EventSystem's selection
                // and sends no initializePotentialDrag event to the drag handler.
                GameObject pressedObject = ExecuteEvents.ExecuteHierarchy(current, pointer, ExecuteEvents.pointerDownHandler);
                pointer.pointerPress = pressedObject ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(current);
                pointer.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(current);
            }
            if (released)
            {
                ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
                GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(current);
                if (pointer.pointerPress == clickHandler && pointer.eligibleForClick)
                    ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerClickHandler);
                pointer.eligibleForClick = false;
                pointer.pointerPress = null;
                if (pointer.pointerDrag != null && pointer.dragging)
                    ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.endDragHandler);
                pointer.dragging = false;
                pointer.pointerDrag = null;
            }
        }

        void ProcessDrag(PointerEventData pointer)
        {
            if (!pointer.IsPointerMoving() || pointer.pointerDrag == null) return;
            if (!pointer.dragging && (!pointer.useDragThreshold
                || (pointer.pressPosition - pointer.position).sqrMagnitude >= eventSystem.pixelDragThreshold * eventSystem.pixelDragThreshold))
            {
                ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.beginDragHandler);
                pointer.dragging = true;
            }
            if (!pointer.dragging) return;
            if (pointer.pointerPress != pointer.pointerDrag)
            {
                ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
                pointer.eligibleForClick = false;
                pointer.pointerPress = null;
            }
            ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.dragHandler);
        }
    }
}
