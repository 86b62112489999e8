/*
 * Each drag event reports a uniform scale change through ScaleEvent and leaves the transform
 * itself unchanged. The same ScaleEventArgs object is reused for every event.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Experience.Tracker
{
    /// <summary>
    /// Scales uniformly by the length a drag moves along the gizmo's axis (growing outwards), in the
    /// plane facing the camera.
    /// </summary>
    public class ScaleGizmo : GizmoBase
    {
        [SerializeField]
        private Vector3 scaleAxis;

        private ScaleEventArgs scaleArgs;
        private float snapDelta;

        public event EventHandler<ScaleEventArgs> ScaleEvent;

        protected new void Awake()
        {
            base.Awake();
            scaleArgs = new ScaleEventArgs();
        }

        private void OnEnable()
        {
            snapDelta = 0;
        }

        public override void OnDrag(PointerEventData eventData)
        {
            Vector3 axis = transform.parent.rotation * scaleAxis;
            Vector3 center = transform.parent.position;
            // A plane through the gizmo's centre, square to the line from the camera to that
            // centre.
            var plane = new Plane(Vector3.Normalize(center - Camera.main.transform.position), center);
            Vector3 drag = GetPlanePosition(plane, eventData.position) - GetPlanePosition(plane, eventData.position - eventData.delta);

            // Only the drag's part along the axis counts. For example, a drag of 0.3 along the
            // axis with sensitivity 2 and snap distance 0.5 gives 0.6; 0.5 is returned and 0.1 is
            // kept for the next event.
            float amount = ApplySnapping(Vector3.Dot(drag, axis.normalized) * Sensitivity, ref snapDelta);
            if (amount == 0)
                return;

            scaleArgs.DeltaScale = Vector3.one * amount;

            if (ScaleEvent != null)
                ScaleEvent(this, scaleArgs);
        }
    }
}
