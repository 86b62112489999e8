/*
 * Feeds EventSystem drag gestures into the ScreenRelativeObjectRotator on the same GameObject.
 * Pointer down and up switch its touch state, which pauses inertia while the pointer is held. Each
 * drag delta is scaled per axis by speed and divided by the screen size, so the input is a
 * fraction of the screen and does not depend on resolution.
 */
using Lorsavo.LorveVio.Core.InputController;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Experience.ObjectRotation
{
    public class ScreenRelativeObjectRotatorOnDrag : MonoBehaviour, IDragGestureHandler, IScreenRelativeObjectRotatorDriver, IPointerDownHandler, IPointerUpHandler
    {
        private int currentTouchCount;

        [SerializeField] private Vector2 speed = Vector2.one;

        private bool enabledInternal = true;

        /// <summary>
        /// Gates drag rotation only. Pointer down and up still set the touch state.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            this.enabledInternal = enabled;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            currentTouchCount++;
            GetComponent<ScreenRelativeObjectRotator>().StartTouch();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            currentTouchCount--;
            GetComponent<ScreenRelativeObjectRotator>().StopTouch();
        }

        public void OnDrag(DragEventData eventData)
        {
            // With speed 1, a 192 px drag on a 1920 px-wide screen gives 0.1. Multiplied by the
            // rotator's default sensitivity of 100, that is 10°.
            if (enabledInternal && eventData.State != GestureState.Ended)
            {
                var rotation = Vector2.Scale(eventData.PointerEvent.delta, speed);

                rotation.x /= Screen.width;
                rotation.y /= Screen.height;

                GetComponent<ScreenRelativeObjectRotator>().Rotate(rotation);
            }
        }
    }
}
