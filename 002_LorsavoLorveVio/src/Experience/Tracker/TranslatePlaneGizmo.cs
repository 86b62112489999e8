/*
 * Handle that moves the origin within a plane. `Awake` picks two snap axes lying in the plane from
 * which component of the plane normal is nonzero. Each drag step re-aims the plane using the
 * parent's rotation and maps the previous and current pointer positions onto it. It then applies
 * `Sensitivity` and snaps each axis on its own accumulator. Released movement is rotated by
 * `CoordinateTransform` and passed to `OnTranslateEvent`.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Experience.Tracker
{
    public class TranslatePlaneGizmo : TranslateGizmo
    {
        [SerializeField]
        private Vector3 translationPlaneNormal;

        private Transform parentTransform;
        private Plane translationPlane;
        /// <summary>
        /// Two entries. Index i pairs with `snapDeltas[i]`.
        /// </summary>
        private AxisType[] snapAxisTypes;
        private float[] snapDeltas;

        void Awake()
        {
            base.Awake();
            parentTransform = transform.parent;
            translationPlane = new Plane();
            // Only the initial setup. `OnDrag` recomputes the normal and position from the parent
            // each step.
            translationPlane.SetNormalAndPosition(translationPlaneNormal, transform.parent.position);

            snapAxisTypes = new AxisType[2];
            // Normal (1,0,0) snaps on Up and Forward, and (0,1,0) on Right and Forward. Anything
            // else, such as (0,0,1), snaps on Right and Up. x is tested first, so (1,1,0) counts
            // as an x normal.
            if (translationPlaneNormal.x != 0)
            {
                snapAxisTypes[0] = AxisType.Up;
                snapAxisTypes[1] = AxisType.Forward;
            }
            else if (translationPlaneNormal.y != 0)
            {
                snapAxisTypes[0] = AxisType.Right;
                snapAxisTypes[1] = AxisType.Forward;
            }
            else
            {
                snapAxisTypes[0] = AxisType.Right;
                snapAxisTypes[1] = AxisType.Up;
            }
            snapDeltas = new float[2];
        }

        private void OnEnable()
        {
            // Clears both accumulators on enable. Unity runs `Awake` before the first `OnEnable`,
            // so the array exists here.
            snapDeltas[0] = snapDeltas[1] = 0;
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);

            Vector3 normal = parentTransform.rotation * translationPlaneNormal;
            translationPlane.SetNormalAndPosition(normal, parentTransform.position);

            Vector3 dragStartPosition = GetWorldPosition(translationPlane, eventData.position - eventData.delta);
            Vector3 dragEndPosition = GetWorldPosition(translationPlane, eventData.position);
            Vector3 dragDelta = dragEndPosition - dragStartPosition;

            dragDelta = ApplySensitivity(dragDelta);
            if (ApplySnapping(ref dragDelta))
            {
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

            Vector3 origDelta = dragDelta;
            // The output is rebuilt only from the snapped amounts per axis.
            dragDelta.Set(0, 0, 0);
            bool minSnapMet = false;
            for (int i = 0; i < 2; i++)
            {
                Vector3 snapAxis = GetSnapAxis(snapAxisTypes[i]);
                snapDeltas[i] += Vector3.Dot(snapAxis, origDelta);
                // With SnapDistance 1 and accumulators {0.6, 0.2}, a drag adding 0.5 and 0.3 gives
                // 1.1, which releases one unit on axis 0 with 0.1 left over. Axis 1 reaches 0.5
                // and releases nothing.
                if (Mathf.Abs(snapDeltas[i]) >= SnapDistance)
                {
                    float units = (int)(snapDeltas[i] / SnapDistance);
                    snapDeltas[i] -= (SnapDistance * units);
                    dragDelta += (snapAxis * units * SnapDistance);
                    minSnapMet = true;
                }
            }
            // False only when neither axis reached a step. `dragDelta` then stays zero and no
            // event is raised.
            return minSnapMet;
        }

        /// <summary>
        /// Returns the parent's current world right, up or forward vector. Any other value falls
        /// back to right.
        /// </summary>
        private Vector3 GetSnapAxis(AxisType axisType)
        {
            switch (axisType)
            {
                case AxisType.Right:
                    return parentTransform.right;
                case AxisType.Up:
                    return parentTransform.up;
                case AxisType.Forward:
                    return parentTransform.forward;
            }
            return parentTransform.right;
        }

        private enum AxisType
        {
            Right,
            Up,
            Forward
        }
    }
}
