/*
 * Blends a camera between two controllers while keeping it aimed at a focus point. The camera is
 * not moved along a straight line. When fading in, the focus starts near where the two view rays
 * come closest and moves toward the end LookAt. The distance to the focus is then stretched back
 * toward the start distance whenever it shrinks. The up vector is blended so that the camera stays
 * upright, and the projection and zoom are blended only when they differ between the two
 * controllers.
 */
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    public class FocusLerpCameraController : LerpCameraController
    {
        /// <summary>
        /// Records the normalizedTime of the last distance adjustment; it starts at 1 and scales
        /// the rotation blend on non-fade-in steps without an adjustment.
        /// </summary>
        private float lastDistanceUpdateTime = 1.0f;

        public FocusLerpCameraController(Core.UnityUtils.IUnityProvider unityProvider) : base(unityProvider)
        {
        }

        public override void UpdateLerp(float normalizedTime, bool fadeIn = true)
        {
            var interpolatedPosition = Vector3.Lerp(startController.Position, endController.Position, normalizedTime);

            var focusPoint1 = Vector3.zero;
            var focusPoint2 = Vector3.zero;
            var focusPoint = Vector3.zero;

            var direction1 = startController.Rotation * Vector3.forward;
            var direction2 = endController.Rotation * Vector3.forward;

            if (fadeIn)
            {
                // If both controllers have different rotation, do some adjustments to the look-at point,
                // to achieve a shorter path for position and look-at interpolation during loading (i.e. the
                // camera will not travel to the other side of the focus point and keeps a constant distance).
                global::Line.ClosestPointsOnTwoLines(out focusPoint1, out focusPoint2, startController.Position, direction1, endController.Position, direction2);
                // Pulls the end-ray focus point toward the end LookAt, and the final focus moves
                // from the start-ray point to that point, so the focus reaches the end LookAt at
                // time 1.
                focusPoint2 = Vector3.Lerp(focusPoint2, endController.LookAt, normalizedTime);
                focusPoint = Vector3.Lerp(focusPoint1, focusPoint2, normalizedTime);
            }
            else
            {
                // For transition/interpolation completely use the destination look-at position.
                focusPoint = endController.LookAt;
            }

            // Update the interpolated look-at and position, and adjust the distance from the given normalized time.
            // Because the zoom matrix also scales the position this adjustment is only needed when the zoom matrix has changed.
            var startLookAtVector = fadeIn ? startController.LookAt - startController.Position : endController.LookAt - endController.Position;
            var currentLookAtVector = focusPoint - interpolatedPosition;
            var startLookAtDistance = startLookAtVector.magnitude;
            var currentLookAtDistance = currentLookAtVector.magnitude;
            var adjusted = false;

            // Applies only when the camera is closer to the focus than the reference distance. For
            // example, with a reference of 1, a current distance of 0.5, fadeIn and time 0.25, the
            // vector is blended from length 1 toward 0.5 and ends at length 0.875.
            if (startLookAtDistance > currentLookAtDistance)
            {
                // Make look-at distance fade in/fade out.
                currentLookAtVector = Vector3.Lerp(currentLookAtVector / currentLookAtDistance * startLookAtDistance, currentLookAtVector, fadeIn ? normalizedTime : 1.0f - normalizedTime);
                // Moves the camera back along the same direction, so it stays aimed at the focus
                // at the new distance.
                interpolatedPosition = focusPoint - currentLookAtVector;
                adjusted = true;
                lastDistanceUpdateTime = normalizedTime;
            }

            // Interpolate the up vector and convert the absolute forward/up vectors, so that the up direction
            // keeps pointing towards the ceiling while navigating.
            var startUpVector = startController.Rotation * Vector3.up;
            var endUpVector = endController.Rotation * Vector3.up;

            // Lerping and then normalizing the up vector keeps it unit length even when the two up
            // directions differ.
            var currentUpVector = Vector3.Lerp(startUpVector, endUpVector, normalizedTime);
            currentUpVector.Normalize();

            var currentForwardVector = focusPoint - interpolatedPosition;
            currentForwardVector.Normalize();

            Position = interpolatedPosition;
            // The camera looks from its blended position straight at the focus, with the blended
            // up vector.
            Rotation = Quaternion.LookRotation(currentForwardVector, currentUpVector);

            // Final Rotation was different of the start controller, because the lerp was between the start controller and
            // the end controller rotation. When the rotation is lerp between the Start Controller rotation and the previous
            // assignment (final rotation without start controller interpolation), the final result is the expected.
            if (!adjusted && !fadeIn)
            {
                // Quaternion.Lerp clamps its factor to 0..1. For example, with the last adjustment
                // at 0.4 and normalizedTime 0.2 the factor is 0.5, and any time of 0.4 or more
                // gives the full computed rotation.
                Rotation = Quaternion.Lerp(startController.Rotation, Rotation, normalizedTime / lastDistanceUpdateTime);
            }

            OnCameraPose();

            // Only need to update projection when it is changed.
            if (startController.ZoomMatrix != endController.ZoomMatrix || startController.ProjectionMatrix != endController.ProjectionMatrix)
            {
                NearClipPlane = Mathf.Lerp(startController.NearClipPlane, endController.NearClipPlane, normalizedTime);
                FarClipPlane = Mathf.Lerp(startController.FarClipPlane, endController.FarClipPlane, normalizedTime);
                FieldOfView = Mathf.Lerp(startController.FieldOfView, endController.FieldOfView, normalizedTime);
                AspectRatio = Mathf.Lerp(startController.AspectRatio, endController.AspectRatio, normalizedTime);
                ZoomMatrix = Matrix4x4Extension.Lerp(startController.ZoomMatrix, endController.ZoomMatrix, normalizedTime);
                ProjectionMatrix = Matrix4x4Extension.Lerp(startController.ProjectionMatrix, endController.ProjectionMatrix, normalizedTime);

                OnCameraProjection();
            }
        }
    }
}
