/*
 * Turns the object each LateUpdate to face a target, the main camera by default, on the chosen
 * Euler axes only. It eases toward that rotation with damped smoothing whose velocity carries over
 * between frames. With no target and no main camera it does nothing.
 */
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
    public class BillboardBehaviour : MonoBehaviourWithLogger
    {
        [SerializeField]
        private Transform targetTransform;

        /// <summary>
        /// By default only the Y axis turns, which keeps the object upright.
        /// </summary>
        [SerializeField]
        private RotationAxis useRotationAxis = new RotationAxis(false, true, false);
        [SerializeField]
        private bool usePosition = false;
        [SerializeField]
        private float smoothTime = 0.300f;

        private Vector3 smoothingVelocity = Vector3.zero;
 
        [Serializable]
        public class RotationAxis
        {
            public bool x;
            public bool y;
            public bool z;

            public RotationAxis(bool x, bool y, bool z)
            {
                this.x = x;
                this.y = y;
                this.z = z;
            }
        }
         
        public void SetTargetTransform(Transform transform)
        {
            targetTransform = transform;
        }
         
        private void Awake()
        {
            if (targetTransform == null && Camera.main != null)
            {
                Log.Info("No reference to a 'targetTransform' found: Use 'Camera.main.transform'");
                targetTransform = Camera.main.transform;
            }
        }
 
        private void LateUpdate()
        {
            if (targetTransform == null)
            {
                return;
            }
            // Running in LateUpdate means the target's movement for this frame is already applied.
            // smoothTime sets how quickly the damping catches up.
            var targetRotation = transform.LookAtRotation(targetTransform, usePosition);
            var targetAngles = ComputeTargetAngles(targetRotation);
            targetAngles = Core.Utils.MathUtils.SmoothDampEulerAngles(transform.eulerAngles, targetAngles, ref smoothingVelocity, smoothTime);
            transform.rotation = Quaternion.Euler(targetAngles);
        }
         
        /// <summary>
        /// Axes that are not enabled keep the object's current angle, so the damping leaves them
        /// unchanged.
        /// </summary>
        private Vector3 ComputeTargetAngles(Quaternion targetRotation)
        {
            Vector3 targetAngles = targetRotation.eulerAngles;

            if (!useRotationAxis.x)
            {
                targetAngles.x = transform.eulerAngles.x;
            }

            if (!useRotationAxis.y)
            {
                targetAngles.y = transform.eulerAngles.y;
            }

            if (!useRotationAxis.z)
            {
                targetAngles.z = transform.eulerAngles.z;
            }

            return targetAngles;
        }
    }
}
