/*
 * Drives ScreenRelativeObjectRotator from legacy IMGUI mouse events. Each drag delta is scaled by
 * speed and divided by the screen size, and mouse down and up on the object set its touch state.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ObjectRotation
{
    public class ScreenRelativeObjectRotatorUnityGUI : MonoBehaviour, IScreenRelativeObjectRotatorDriver
    {
        public Vector2 speed = Vector2.one;

        public void SetEnabled(bool enable)
        {
            // Disabling the behaviour stops OnGUI, so drags stop rotating the model.
            enabled = enable;
        }

        void OnMouseDown()
        {
            GetComponent<ScreenRelativeObjectRotator>().StartTouch();
        }

        void OnMouseUp()
        {
            GetComponent<ScreenRelativeObjectRotator>().StopTouch();
        }

        private void OnGUI()
        {
            // OnGUI runs for several event types each frame, and only MouseDrag carries a delta.
            // The event is not tied to the object's collider, so a drag anywhere on screen rotates
            // it.
            if (Event.current.type == EventType.MouseDrag)
            {
                var rot = Vector2.Scale(Event.current.delta, speed);

                rot.x = rot.x / Screen.width;
                rot.y = rot.y / Screen.height;

                GetComponent<ScreenRelativeObjectRotator>().Rotate(rot);
            }
        }
    }
}
