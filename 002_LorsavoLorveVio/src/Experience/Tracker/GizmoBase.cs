using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Experience.Tracker
{
    /// <summary>
    /// A handle of the transform gizmo that the user drags: it changes the coordinate transform and
    /// reports the begin and end of a drag. Sensitivity scales a drag, a snap distance above 0 makes
    /// it change in steps of that size.
    /// </summary>
    public class GizmoBase : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public event EventHandler BeginDragEvent;
        public event EventHandler EndDragEvent;

        public Transform CoordinateTransform { get; set; }

        public float SnapDistance { get; set; }

        public float Sensitivity { get; set; }

        protected void Awake()
        {
            Sensitivity = 1f;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (BeginDragEvent != null)
                BeginDragEvent(this, EventArgs.Empty);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (EndDragEvent != null)
                EndDragEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Where the screen position's ray from the main camera meets the plane.
        /// </summary>
        protected static Vector3 GetPlanePosition(Plane plane, Vector2 screenPosition)
        {
            float enter;
            Ray ray = Camera.main.ScreenPointToRay(screenPosition);
            plane.Raycast(ray, out enter);
            return ray.GetPoint(enter);
        }

        /// <summary>
        /// Adds the change to the snap remainder and returns the whole steps of the snap distance in
        /// it (the change itself without snapping).
        /// </summary>
        protected float ApplySnapping(float change, ref float snapRemainder)
        {
            if (SnapDistance == 0)
                return change;

            snapRemainder += change;
            float steps = (int)(snapRemainder / SnapDistance);
            snapRemainder -= steps * SnapDistance;
            return steps * SnapDistance;
        }
    }
}
