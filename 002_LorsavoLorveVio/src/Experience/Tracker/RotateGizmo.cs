/*
 * Each drag event turns CoordinateTransform and raises RotateEvent with the change, reusing one
 * RotateEventArgs object for every event. A drag too small for a whole snap step changes nothing
 * and raises nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Experience.Tracker
{
    /// <summary>
    /// Turns the coordinate transform about the gizmo's axis by the angle a drag sweeps around the
    /// gizmo's centre, in the plane across that axis.
    /// </summary>
    public class RotateGizmo : GizmoBase
    {
        [SerializeField]
        private Vector3 rotationAxis;

        private RotateEventArgs rotateArgs;
        /// <summary>
        /// Holds the rotation that snapping has not yet applied; it resets to 0 each time the gizmo
        /// is enabled.
        /// </summary>
        private float snapDelta;

        public event EventHandler<RotateEventArgs> RotateEvent;

        protected new void Awake()
        {
            base.Awake();
            rotateArgs = new RotateEventArgs();
        }

        private void OnEnable()
        {
            snapDelta = 0;
        }

        public override void OnDrag(PointerEventData eventData)
        {
            Vector3 axis = transform.parent.rotation * rotationAxis;
            Vector3 center = transform.parent.position;
            var plane = new Plane(axis, center);
            Vector3 from = GetPlanePosition(plane, eventData.position - eventData.delta) - center;
            Vector3 to = GetPlanePosition(plane, eventData.position) - center;

            // Vector3.Angle is unsigned (0 to 180), so the sign of the cross product along the
            // axis tells which way the drag turned.
            float angle = Vector3.Angle(from, to) * Mathf.Sign(Vector3.Dot(Vector3.Cross(from, to), axis));
            angle = ApplySnapping(angle * Sensitivity, ref snapDelta);
            if (angle == 0)
                return;

            rotateArgs.DeltaEulerAngles = rotationAxis * angle;
            // The change uses the local rotationAxis and is added to the world Euler angles; for
            // example, axis (0, 1, 0) and angle 10 add 10 degrees to the y angle.
            CoordinateTransform.rotation = Quaternion.Euler(CoordinateTransform.rotation.eulerAngles + rotateArgs.DeltaEulerAngles);

            if (RotateEvent != null)
                RotateEvent(this, rotateArgs);
        }
    }
}
