/*
 * Handle that moves the origin along one axis. Each drag step maps the previous and current
 * pointer positions onto a camera-facing plane and keeps only the part along the axis, rotated by
 * the parent. It then scales that part by `Sensitivity` and passes it through snapping. Snapping
 * accumulates sub-step movement in `snapDelta` and releases it in whole multiples of
 * `SnapDistance`. Released movement is rotated by `CoordinateTransform` and handed to
 * `OnTranslateEvent`.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Experience.Tracker
{
    public class TranslateAxisGizmo : TranslateGizmo
    {
        [SerializeField]
        private Vector3 translationAxis;
        private Transform parentTransform;
        private Plane translationPlane;
        /// <summary>
        /// Leftover movement that has not yet reached a full snap step. Reset each time the handle
        /// is enabled.
        /// </summary>
        private float snapDelta;

        protected void Awake()
        {
            base.Awake();
            parentTransform = transform.parent;
            translationPlane = new Plane();
        }

        private void OnEnable()
        {
            snapDelta = 0;
        }

        public override void  OnDrag(PointerEventData eventData)
        {
 	        // This local shadows the serialized field and holds the axis in the parent's current
 	        // orientation.
 	        Vector3 translationAxis = parentTransform.rotation * this.translationAxis;
            Vector3 camDirection = Vector3.Normalize(CoordinateTransform.position - cam.transform.position);
            // The plane faces the direction from the camera to the origin and passes through the
            // parent, so pointer rays hit it from any view.
            translationPlane.SetNormalAndPosition(camDirection, parentTransform.position);

            Vector3 dragStartPosition = GetWorldPosition(translationPlane, eventData.position - eventData.delta);
            Vector3 dragEndPosition = GetWorldPosition(translationPlane, eventData.position);
            Vector3 dragDelta = dragEndPosition - dragStartPosition;
            dragDelta = Vector3.Project(dragDelta, translationAxis);

            dragDelta = ApplySensitivity(dragDelta);
            if (ApplySnapping(ref dragDelta))
            {
                // The snapped delta is rotated into `CoordinateTransform`'s frame before the base
                // class adds it to the position.
                dragDelta = CoordinateTransform.rotation * dragDelta;
                OnTranslateEvent(dragDelta); 
            }
        }

        private Vector3 ApplySensitivity(Vector3 dragDelta)
        {
            return (dragDelta * Sensitivity);
        }

        private bool ApplySnapping(ref Vector3 dragDelta)
        {
            if (SnapDistance == 0)
                return true;

            Vector3 snapAxis = (parentTransform.rotation * translationAxis).normalized;
            snapDelta += Vector3.Dot(snapAxis, dragDelta);
            if (Mathf.Abs(snapDelta) >= SnapDistance)
            {
                // The cast truncates toward zero. With SnapDistance 0.5 and accumulated 1.3, units
                // is 2, the remainder is 0.3 and the output is 1.0 along the axis. With -0.7,
                // units is -1 and the remainder is -0.2.
                float units = (int)(snapDelta / SnapDistance);
                snapDelta -= (SnapDistance * units);
                dragDelta = snapAxis * units * SnapDistance;
                return true;
            }
            else
            {
                // Below one step no movement is output and no event is raised. The amount stays
                // accumulated.
                dragDelta.Set(0,0,0);
                return false;
            }
        }
    }
}
