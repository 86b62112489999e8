/*
 * Rotates this object from drag deltas about two configurable axes, a horizontal one and a
 * vertical one. Rotate turns each delta into a pending angle per axis, optionally keeps only the
 * axis that dominated the last half second of input, and clamps a running total against that
 * axis's range. Update then spends the pending angles each frame, all at once or damped, about the
 * axis in world or self space. Pending and total fields stay paired: StopRotation and
 * ResetRotation adjust both so that range limits keep matching the applied rotation.
 */
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.Utils;
using Lorsavo.LorveVio.Core.InputController;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Experience.ObjectRotation
{
    /// <summary>
    /// Rotate object component.
    /// </summary>
    public class ObjectRotator : MonoBehaviourWithLogger, IDragGestureHandler
    {
        /// <summary>
        /// Serializable settings for one axis; IsActive gates both accumulating and applying its
        /// angle, and the constructor starts it active.
        /// </summary>
        [System.Serializable]
        public class RotationAxis
        {
            public RotationAxis(Space space, Vector3 axis, bool hasRangeConstraint, Vector2 rangeConstraint)
            {
                this.isActive = true;

                this.space = space;
                this.axis = axis;

                this.hasRangeConstraint = hasRangeConstraint;
                this.rangeConstraint = rangeConstraint;
            }

            public bool IsActive
            {
                get
                {
                    return isActive;
                }
                set
                {
                    isActive = value;
                }
            }

            public Space Space
            {
                get
                {
                    return space;
                }
                set
                {
                    space = value;
                }
            }

            public Vector3 Axis
            {
                get
                {
                    return axis;
                }
                set
                {
                    axis = value;
                }
            }

            public bool HasRangeConstraint
            {
                get
                {
                    return hasRangeConstraint;
                }
                set
                {
                    hasRangeConstraint = value;
                }
            }

            public Vector2 RangeConstraint
            {
                get
                {
                    return rangeConstraint;
                }
                set
                {
                    rangeConstraint = value;
                }
            }

            [SerializeField]
            bool isActive;

            [SerializeField]
            Space space;

            [SerializeField]
            Vector3 axis;

            [SerializeField]
            bool hasRangeConstraint;

            /// <summary>
            /// x is the lower and y the upper limit in degrees for this axis's running total.
            /// </summary>
            [SerializeField]
            Vector2 rangeConstraint;
        }

        #region Fields (Serializable: Initial)

        [Header("Target Transform")]

        [SerializeField]
        Transform targetTransform;

        [Header("Rotation Constraint")]

        [SerializeField]
        RotationAxis horizontalRotation;

        [SerializeField]
        RotationAxis verticalRotation;

        /// <summary>
        /// When false, each Rotate call keeps only its horizontal or its vertical part, as chosen
        /// by IsInputHorizontal.
        /// </summary>
        [SerializeField]
        bool isRotateSimultaneous;

        [Header("Input Sensitivity")]

        [SerializeField]
        float inputSensitivity;

        [Header("Smooth Damping")]

        [SerializeField]
        private bool isSmoothDamping;

        [SerializeField]
        float smoothDamping;

        #endregion

        #region Fields (Transient)

        /// <summary>
        /// Pending degrees not yet applied to the transform; Update drains it.
        /// </summary>
        private float horizontalRotationAngle = 0;

        /// <summary>
        /// Running total, kept between -360 and 360 by the remainder in ComputeRotation and checked
        /// against the range limit.
        /// </summary>
        private float horizontalTotalAngle = 0;

        private float verticalRotationAngle = 0;

        private float verticalTotalAngle = 0;

        /// <summary>
        /// Stores all angle history within 0.5 seconds.
        /// </summary>
        TimeSequence<Vector2> angleSequence;

        float rotationTimeout;

        #endregion

        #region Events

        public event System.EventHandler RotationStartEvent;

        public event System.EventHandler RotationEndEvent;

        #endregion

        #region Public Accessors

        public float HorizontalAngle
        {
            get
            {
                return this.horizontalRotationAngle;
            }
        }

        public float VerticalAngle
        {
            get
            {
                return this.verticalRotationAngle;
            }
        }

        public Vector3 HorizontalRotationAxis
        {
            get
            {
                return GetRotationAxis(this.horizontalRotation);
            }
        }

        public Vector3 VerticalRotationAxis
        {
            get
            {
                return GetRotationAxis(this.verticalRotation);
            }
        }

        #endregion

        #region Public Methods

        public void SetTargetTransform(Transform targetTransform)
        {
            this.targetTransform = targetTransform;
        }

        public void Rotate(float angleX, float angleY)
        {
            if (!this.isRotateSimultaneous)
            {
                // The raw sample is logged before one part is zeroed, so the dominant-direction
                // vote sees the actual motion, including this call.
                angleSequence.Add(Time.unscaledTime, new Vector2(angleX, angleY));

                if (IsInputHorizontal())
                {
                    angleY = 0;
                }
                else
                {
                    angleX = 0;
                }
            }

            // The total is passed as the callee's rotationAngle and the pending angle as its
            // angle.
            ComputeRotation(this.horizontalRotation, angleX, ref this.horizontalTotalAngle, ref this.horizontalRotationAngle);
            ComputeRotation(this.verticalRotation, angleY, ref this.verticalTotalAngle, ref this.verticalRotationAngle);
        }

        public void StopRotation()
        {
            // Pending angles were already counted in the totals, so they are taken back before
            // being dropped.
            this.horizontalTotalAngle -= this.horizontalRotationAngle;
            this.verticalTotalAngle -= this.verticalRotationAngle;

            this.horizontalRotationAngle = 0;
            this.verticalRotationAngle = 0;
        }

        public void ResetRotation(Quaternion rotation)
        {
            transform.rotation = rotation;

            StopRotation();

            // Totals restart at 0, so range limits are measured from the pose just set.
            this.horizontalTotalAngle = 0;
            this.verticalTotalAngle = 0;
        }
        #endregion

        #region IDragGestureHandler Methods

        public void OnDrag(DragEventData data)
        {
            switch (data.State)
            {
                case GestureState.Began:
                    OnRotationStart();
                    break;
                case GestureState.Updated:
                    // The horizontal delta is negated, so dragging right gives a negative
                    // horizontal angle; inputSensitivity scales pixel deltas to degrees.
                    var deltaAngleX = -data.PointerEvent.delta.x * this.inputSensitivity;
                    var deltaAngleY = data.PointerEvent.delta.y * this.inputSensitivity;

                    // Rotate the object
                    Rotate(deltaAngleX, deltaAngleY);
                    break;
                case GestureState.Ended:
                    OnRotationEnd();
                    break;
            }
        }

        #endregion

        #region MonoBehaviour Methods
        void Reset()
        {
            // Unity calls this when the component is added or reset: unlimited turning about world
            // up, and turning about the right axis limited to ±60 degrees.
            this.horizontalRotation = new RotationAxis(Space.World, Vector3.up, false, new Vector2(-360, 360));
            this.verticalRotation = new RotationAxis(Space.Self, Vector3.right, true, new Vector2(-60, 60));

            this.inputSensitivity = 1f;
            this.smoothDamping = 10f;
        }

        void Awake()
        {
            this.angleSequence = new TimeSequence<Vector2>(10);

            // normalize axis
            this.horizontalRotation.Axis = Vector3.Normalize(this.horizontalRotation.Axis);
            // Normalizing here keeps the debug rays at a fixed length and makes the axis accessors
            // return unit vectors.
            this.verticalRotation.Axis = Vector3.Normalize(this.verticalRotation.Axis);
        }

        void Update()
        {
            ApplyRotation(this.horizontalRotation, ref this.horizontalRotationAngle);
            ApplyRotation(this.verticalRotation, ref this.verticalRotationAngle);
        }
        #endregion

        #region Private Methods
        void ComputeRotation(RotationAxis rotationAxis, float deltaAngle, ref float rotationAngle, ref float angle)
        {
            if (!rotationAxis.IsActive)
            {
                return;
            }

            // calculate rotation angle
            rotationAngle += deltaAngle;
            // The C# remainder keeps the sign, so 370 becomes 10 and -370 becomes -10.
            rotationAngle %= 360;

            if (rotationAxis.HasRangeConstraint)
            {
                // With range (-60, 60), a total of 55 and a delta of 10, the total becomes 65, so
                // the delta is cut to 5 and the total set to 60.
                ClampAngles(rotationAxis.RangeConstraint, ref rotationAngle, ref deltaAngle);
            }

            // accumalted rotated angle 
            angle += deltaAngle;
        }

        void ApplyRotation(RotationAxis rotationAxis, ref float angle)
        {
            // An inactive axis, or a pending angle too small to matter, leaves the transform
            // untouched.
            if (!rotationAxis.IsActive || Mathf.Abs(angle) < Mathf.Epsilon)
            {
                return;
            }

            var tempAngle = angle;

            // if we have smooth damping, use it
            if (this.isSmoothDamping)
            {
                // With smoothDamping 10 and a deltaTime of 0.02, the ratio is 0.2, so 30 pending
                // degrees apply 6 now and leave 24; clamping keeps a long frame from overshooting.
                var ratio = this.smoothDamping * Time.deltaTime;
                ratio = Mathf.Clamp01(ratio);

                tempAngle = angle * ratio;
                angle -= tempAngle;
            }
            else
            {
                angle = 0;
            }

            Debug.DrawRay(transform.position, rotationAxis.Axis * 200, Color.magenta);

            // depending on mode, rotate the object in local or world space
            if (rotationAxis.Space == Space.World)
            {
                var deltaRotation = Quaternion.AngleAxis(tempAngle, rotationAxis.Axis);

                Debug.DrawRay(transform.position, rotationAxis.Axis * 200, Color.blue);

                // Post-multiplying turns about Axis as expressed in the object's current local
                // frame, which is why GetRotationAxis maps World axes through this.transform.
                transform.rotation = transform.rotation * deltaRotation;
            }
            else
            {
                var axis = rotationAxis.Axis;

                // if a target transform has been set, apply it before the next op
                if (this.targetTransform != null)
                {
                    // Without a target transform, the axis is used directly as a world direction.
                    axis = targetTransform.TransformDirection(rotationAxis.Axis);
                }

                var deltaRotation = Quaternion.AngleAxis(tempAngle, axis);

                Debug.DrawRay(transform.position, axis * 200, Color.yellow);

                // Pre-multiplying turns about axis as a world-space direction, on top of the
                // current orientation.
                transform.rotation = deltaRotation * transform.rotation;
            }
        }

        private Vector3 GetRotationAxis(RotationAxis rotationAxis)
        {
            // Reports the axis in world coordinates: through this transform for World, through
            // targetTransform for Self when one is set, and unchanged otherwise.
            var transform = this.targetTransform;

            if (rotationAxis.Space == Space.World)
            {
                transform = this.transform;
            }
            else if (transform == null)
            {
                return rotationAxis.Axis;
            }

            return transform.TransformDirection(rotationAxis.Axis);
        }

        /// <summary>
        /// Checks and clamps the angles if it has constraints.
        /// </summary>
        void ClampAngles(Vector2 range, ref float rotationAngle, ref float deltaAngle)
        {
            if (rotationAngle < range[0])
            {
                deltaAngle -= (rotationAngle - range[0]);
                rotationAngle = range[0];
            }
            else if (rotationAngle > range[1])
            {
                deltaAngle -= (rotationAngle - range[1]);
                rotationAngle = range[1];
            }
        }

        /// <summary>
        /// Counts recent samples whose horizontal part outweighs the vertical and needs a strict
        /// majority, so 3 of 5 is horizontal but 2 of 4 is not; with no samples it returns false,
        /// so ties and empty history favor vertical.
        /// </summary>
        bool IsInputHorizontal()
        {
            var earliestTimeStamp = Time.unscaledTime - 0.5f;

            var count = 0;
            var totalCount = 0;
            foreach (var e in this.angleSequence.FindElementsLaterThan(earliestTimeStamp))
            {
                totalCount++;

                var angle = e.Data;

                if (Mathf.Abs(angle.x) > Mathf.Abs(e.Data.y))
                {
                    count++;
                }
            }

            return count > totalCount * 0.5f;
        }

        /// <summary>
        /// Handlers are invoked only when at least one is subscribed.
        /// </summary>
        private void OnRotationStart()
        {
            if (this.RotationStartEvent != null)
            {
                this.RotationStartEvent(this, System.EventArgs.Empty);
            }
        }

        private void OnRotationEnd()
        {
            if (this.RotationEndEvent != null)
            {
                this.RotationEndEvent(this, System.EventArgs.Empty);
            }
        }
        #endregion
    }
}
