/*
 * Lets a window's title area drag the enclosing WindowBehaviour across the canvas, and toggles the
 * window's minimized state when the base class reports a tap.
 */
using Lorsavo.LorveVio.Core.InputController;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Experience.Settings
{
    public class WindowTitleInteraction : MultiTapBehaviour, IDragHandler, IBeginDragHandler
    {
        private WindowBehaviour window;
        private RectTransform windowTransform;
        private Vector3 dragOffset;

        private void OnValidate()
        {
        }

        private void Awake()
        {
            // Searches this object and then its parents; if none has a WindowBehaviour, the next
            // line throws.
            window = GetComponentInParent<WindowBehaviour>();
            windowTransform = window.GetComponent<RectTransform>();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            var eventPosition = default(Vector3);
            RectTransformUtility.ScreenPointToWorldPointInRectangle(windowTransform, eventData.position, eventData.pressEventCamera, out eventPosition);
            // The offset from pointer to pivot keeps the grab point fixed: a window at (100, 50,
            // 0) grabbed at (120, 60, 0) gives (-20, -10, 0), and moving the pointer to (150, 60,
            // 0) puts the window at (130, 50, 0).
            dragOffset = windowTransform.position - eventPosition;
        }

        public void OnDrag(PointerEventData eventData)
        {
            var currentPosition = default(Vector3);
            RectTransformUtility.ScreenPointToWorldPointInRectangle(windowTransform, eventData.position, eventData.pressEventCamera, out currentPosition);
            windowTransform.position = currentPosition + dragOffset;
        }

        public override void OnTap(PointerEventData eventData)
        {
            window.ToggleMinimizeMaximizeWindow();
        }
    }
}
