/*
 * Turns the object toward a target, the main camera by default, but limits how far each Euler axis
 * may swing from the rotation it had in Awake. On each axis, an offset smaller than minAngles
 * snaps back to the initial angle, and an offset beyond maxAngles is held at the limit. The result
 * is eased each LateUpdate with damped smoothing.
 */
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using Lorsavo.LorveVio.Core.Utils;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
    public class ClampedBillboardBehaviour : MonoBehaviourWithLogger
    {
        [SerializeField]
        private float smoothTime = 0.300f;
        [SerializeField]
        private Transform targetTransform;

        [SerializeField]
        private Vector3 minAngles = Vector3.zero;

        [SerializeField]
        private Vector3 maxAngles = new Vector3(0, 360f, 0);

        [SerializeField]
        private bool usePosition = false;

        private Quaternion initialRotation;
        private Vector3 smoothingVelocity = Vector3.zero;

        private void Awake()
        {
            // default is camera
            if (targetTransform == null)
            {
                Log.Info("No reference to a 'targetTransform' found: Use 'Camera.main.transform'");
                targetTransform = Camera.main.transform;
            }

            // Both limit vectors are forced into 0..360 degrees, with a warning when any component
            // was out of range.
            if (ClampVector(ref minAngles, 0f, 360f))
            {
                Log.Warn("The specified 'startAngles' must be in the range of 0 and 360 degrees.");
            }

            if (ClampVector(ref maxAngles, 0f, 360f))
            {
                Log.Warn("The specified 'maxAngles' must be in the range of 0 and 360 degrees.");
            }

            // All clamping is measured against this rotation. Rotating the object later does not
            // move the reference.
            initialRotation = transform.rotation;
        }

        private void LateUpdate()
        {
            var targetRotation = transform.LookAtRotation(targetTransform, usePosition);
            var targetAngles = ComputeTargetAngles(targetRotation);
            targetAngles = MathUtils.SmoothDampEulerAngles(transform.eulerAngles, targetAngles, ref smoothingVelocity, smoothTime);
            transform.rotation = Quaternion.Euler(targetAngles);
        }

        private Vector3 ComputeTargetAngles(Quaternion targetRotation)
        {
            // compute forward difference
            Vector3 targetAngles = targetRotation.eulerAngles;
            // The offset from the initial rotation is taken as a quaternion difference, then
            // mapped to signed angles.
            Quaternion toRotation = Quaternion.Inverse(initialRotation) * targetRotation;
            Vector3 offsetAngleRotation = ConvertAngleTo180Range(toRotation.eulerAngles);

            // clamp angle offsets
            for (int i = 0; i < 3; ++i)
            {
                // Example on Y with an initial angle of 0 and maxAngles.y 45: an offset of 60
                // targets 45, and 300 (read as -60) targets -45. With minAngles.y 10, an offset of
                // 5 stays at 0.
                if (Mathf.Abs(offsetAngleRotation[i]) < minAngles[i])
                {
                    targetAngles[i] = initialRotation.eulerAngles[i];
                }
                else if (Mathf.Abs(offsetAngleRotation[i]) > maxAngles[i])
                {
                    targetAngles[i] = initialRotation.eulerAngles[i] + (Mathf.Sign(offsetAngleRotation[i]) * maxAngles[i]);
                }
            }

            return targetAngles;
        }

        /// <summary>
        /// Angles above 180 become negative, e.g. 270 becomes -90. Exactly 180 stays 180.
        /// </summary>
        private Vector3 ConvertAngleTo180Range(Vector3 angles)
        {
            Vector3 ret = angles;
            for (int i = 0; i < 3; ++i)
            {
                // convert to offset
                if (ret[i] > 180)
                {
                    ret[i] -= 360f;
                }
            }

            return ret;
        }

        /// <summary>
        /// Clamps each component into range and reports whether any of them changed.
        /// </summary>
        private bool ClampVector(ref Vector3 vector, float minValue, float maxValue)
        {
            var clampApplied = false;
            for (var i = 0; i < 3; ++i)
            {
                if (vector[i] > maxValue || vector[i] < minValue)
                {
                    vector[i] = Mathf.Clamp(vector[i], minValue, maxValue);
                    clampApplied = true;
                }
            }
            return clampApplied;
        }
    }
}
