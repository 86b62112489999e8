/*
 * Turns this object by dragging on screen as if rolling a virtual ball. On each drag update,
 * OnDrag maps the previous and current pointer positions onto a unit sphere and takes the angle
 * between them, with their cross product as the axis. It applies that step at once and logs it
 * with its unscaled time. On release, the steps logged in the last 0.3 seconds are summed into a
 * fling, which Update then spends all at once or damped. totalAngle tracks the angle handed out so
 * that an optional range limit can hold on a constrained axis.
 */
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.Utils;
using Lorsavo.LorveVio.Core.InputController;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Experience.ObjectRotation
{
    public class ArcBallRotator : MonoBehaviourWithLogger, IDragGestureHandler
    {
        #region Fields (Private)

        [Header("Axis Constraint")]

        [SerializeField]
        Vector3 axisConstraint = Vector3.up;

        [SerializeField]
        Transform targetTransform;

        [SerializeField]
        bool hasAxisConstraint;

        [Header("Range Constraint")]

        [SerializeField]
        Vector2 rangeConstraint = new Vector3(-360f, 360);

        [SerializeField]
        bool hasRangeConstraint;

        [Header("Input Sensitivity")]

        [SerializeField]
        float inputSensitivity = 1;

        [Header("ArcBall Scale")]

        [SerializeField]
        float arcBallScale = 1;

        [Header("Smooth Damping")]

        [SerializeField]
        private bool isSmoothDamping;

        [SerializeField]
        float smoothDamping = 5;

        /// <summary>
        /// Degrees of the latest drag step while dragging, then the fling still left to apply after
        /// release.
        /// </summary>
        private float rotationAngle;
        /// <summary>
        /// Running sum of angles passed through GetRotationAngle; the range limit is checked
        /// against it.
        /// </summary>
        private float totalAngle;
        private Vector3 rotationAxis;
        private bool isRotating;

        private Vector2 lastPosition;

        private TimeSequence<RotationAxisAngle> rotationSequence;

        #endregion

        #region Events

        public event System.EventHandler RotationStartEvent;

        public event System.EventHandler RotationEndEvent;
        #endregion

        #region Public Accessors

        public float RotationAngle
        {
            get
            {
                return this.rotationAngle;
            }
        }

        public Vector3 RotationAxis
        {
            get
            {
                return this.rotationAxis;
            }
        }

        #endregion

        #region Public Methods

        public void SetTargetTransform(Transform targetTransform)
        {
            this.targetTransform = targetTransform;
        }

        public void StopRotation()
        {
            // The pending fling was already added to totalAngle, so it is taken back before being
            // dropped, keeping range tracking equal to what was applied.
            this.totalAngle -= this.rotationAngle;
            this.rotationAngle = 0;
        }

        #endregion

        #region IDragGestureHandler Methods

        public void OnDrag(DragEventData data)
        {
            switch (data.State)
            {
                case GestureState.Began:
                    OnRotationStart();

                    this.isRotating = true;
                    this.rotationAngle = 0;
                    this.lastPosition = data.PointerEvent.position;
                    break;
                case GestureState.Updated:
                    ComputeRotation(data.PointerEvent.position);
                    ApplyRotation(this.rotationAngle);
                    break;
                case GestureState.Ended:
                    this.isRotating = false;
                    // Replaces the last step with the sum of steps from the last 0.3 seconds, and
                    // GetRotationAngle then clamps that fling against the range limit.
                    ComputeSwipeAxisAngle(ref this.rotationAxis, ref this.rotationAngle);
                    this.rotationAngle = GetRotationAngle(this.rotationAngle);

                    OnRotationEnd();
                    break;
            }
        }

        #endregion

        #region MonoBehaviour Methods

        void Awake()
        {
            this.rotationSequence = new TimeSequence<RotationAxisAngle>(20);
        }

        void Update()
        {
            // Nothing moves here while dragging, because ComputeRotation already applied each
            // step; a remainder under 0.1 degree is left unapplied.
            if (this.isRotating || Mathf.Abs(this.rotationAngle) < 0.1f)
            {
                return;
            }

            var angle = this.rotationAngle;

            if (this.isSmoothDamping)
            {
                var ratio = this.smoothDamping * Time.deltaTime;
                ratio = Mathf.Clamp01(ratio);

                // For example, damping 5 at a deltaTime of 0.02 gives a ratio of 0.1, so a 20
                // degree fling applies 2 degrees this frame and keeps 18.
                angle = this.rotationAngle * ratio;

                this.rotationAngle -= angle;
            }
            else
            {
                this.rotationAngle = 0;
            }

            ApplyRotation(angle);
        }

        #endregion

        #region Private Methods

        private void ComputeRotation(Vector2 screenPosition)
        {
            var position = screenPosition;

            // compute the vector from the origin
            var fromDirection = GetArcballDirection(this.lastPosition);
            var toDirection = GetArcballDirection(position);

            // compute the angle between "lastVector" and "currentVector"
            var angle = Vector3.Angle(fromDirection, toDirection);
            angle *= this.inputSensitivity;

            // set the current angle
            this.rotationAngle = GetRotationAngle(angle);
            // Normalized cross product of the two sphere points; if they coincide it is the zero
            // vector and the angle is 0.
            this.rotationAxis = Vector3.Cross(fromDirection, toDirection).normalized;

            this.rotationSequence.Add(Time.unscaledTime, new RotationAxisAngle(this.rotationAxis, this.rotationAngle));

            // keep track of the last vector
            this.lastPosition = position;
        }

        /// <summary>
        /// Premultiplying turns the object about rotationAxis as a world direction, on top of its
        /// current orientation.
        /// </summary>
        private void ApplyRotation(float angle)
        {
            // compute the rotation quaternion from the axis and angle
            var rot = Quaternion.AngleAxis(angle, this.rotationAxis);

            // Apply to the world frame
            transform.rotation = rot * transform.rotation;
        }

        /// <summary>
        /// Maps a screen point onto the unit sphere: on a 1920-wide screen, x = 1440 becomes
        /// 1440/1920*2-1 = 0.5, and a point (0.6, 0) inside the unit disc gets z = sqrt(1-0.36) =
        /// 0.8.
        /// </summary>
        private Vector3 GetArcballDirection(Vector2 screenPosition)
        {
            // Normalize position
            var position = new Vector3(screenPosition.x / Screen.width * 2 - 1, screenPosition.y / Screen.height * 2 - 1, 0);

            // scale the coordinate
            position = this.arcBallScale * position;

            // Invert coordinate
            position.x = -position.x;
            position.y = -position.y;

            // Find z coordinate
            float distSqr = position.x * position.x + position.y * position.y;
            if (distSqr <= 1)
            {
                position.z = Mathf.Sqrt(1 - distSqr);
            }
            else
            {
                // Points outside the disc are pulled to the rim with z = 0, so the direction has
                // length 1 before the constraint step.
                position.Normalize();
            }

            // If a target transform has been set, apply it before the next op
            position = GetAxisDirection(position);

            // Compute constraint direction
            if (this.hasAxisConstraint)
            {
                position = GetConstraintDirection(position, this.axisConstraint);
            }
            return position;
        }

        private Vector3 GetConstraintDirection(Vector3 direction, Vector3 constraintAxis)
        {
            // if a target transform has been set, apply it before the next op
            if (this.targetTransform != null)
            {
                constraintAxis = this.targetTransform.TransformDirection(constraintAxis);
            }

            // Removes the component along the constraint axis, leaving a unit vector in the
            // perpendicular plane; a direction parallel to the axis yields zero.
            return (direction - Vector3.Project(direction, constraintAxis)).normalized;
        }

        private Vector3 GetAxisDirection(Vector3 direction)
        {
            if (this.targetTransform == null)
            {
                return direction;
            }
            return targetTransform.TransformDirection(direction);
        }

        private float GetRotationAngle(float angle)
        {
            // With range (-90, 90), a totalAngle of 80 and an angle of 15, the total becomes 95,
            // and ClampAngles then trims the step to 10 and sets the total to 90.
            this.totalAngle += angle;

            if (this.hasAxisConstraint && this.hasRangeConstraint)
            {
                ClampAngles(this.rangeConstraint, ref this.totalAngle, ref angle);
            }
            return angle;
        }

        private void ClampAngles(Vector2 range, ref float rotationAngle, ref float deltaAngle)
        {
            // Only the crossed bound is corrected, and the excess is taken off the step so the
            // applied angle stops exactly at the bound.
            if (rotationAngle < range[0])
            {
                deltaAngle -= rotationAngle - range[0];
                rotationAngle = range[0];
            }
            else if (rotationAngle > range[1])
            {
                deltaAngle -= rotationAngle - range[1];
                rotationAngle = range[1];
            }
        }

        private void ComputeSwipeAxisAngle(ref Vector3 axis, ref float angle)
        {
            axis = Vector3.zero;
            angle = 0;

            var earliestTimeStamp = Time.unscaledTime - 0.3f;
            // Unscaled time matches the timestamps written in ComputeRotation, so the window is
            // unaffected by Time.timeScale.
            foreach (var e in this.rotationSequence.FindElementsLaterThan(earliestTimeStamp))
            {
                axis += e.Data.Axis;
                angle += e.Data.Angle;
            }

            axis.Normalize();
        }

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

        #region Private Class
        internal class RotationAxisAngle
        {
            #region Fields
            private Vector3 axis;

            private float angle;

            #endregion

            #region Constructor

            public RotationAxisAngle(Vector3 axis, float angle)
            {
                this.axis = axis;
                this.angle = angle;
            }
            #endregion

            #region accessors 

            public Vector3 Axis
            {
                get
                {
                    return this.axis;
                }
            }

            public float Angle
            {
                get
                {
                    return this.angle;
                }
            }
            #endregion
        }
        #endregion
    }
}
