/*
 * Animates a camera move between two controllers. StartLerp copies the start projection, listens
 * for projection changes on both controllers and fades a fader in over the given duration. Each
 * fade-in step passes the fade value to UpdateLerp, which blends position and rotation, and the
 * projection when the matrices differ, then raises LerpEndEvent at exactly 1. A projection event
 * from either controller recomputes the projection at the current fade value.
 */
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using Lorsavo.LorveVio.Experience.ObjectFader;
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    public class BasicLerpCameraController : LerpCameraController
    {
        private Fader fader;

        public BasicLerpCameraController(Core.UnityUtils.IUnityProvider unityProvider) : base(unityProvider)
        {
            fader = Fader.Create(unityProvider);
            fader.FadeInEvent += HandleFadeIn;
        }

        public event EventHandler LerpEndEvent;

        public void StartLerp(CameraController startController, CameraController endController, float duration)
        {
            SetControllers(startController, endController);

            NearClipPlane = startController.NearClipPlane;
            FarClipPlane = startController.FarClipPlane;
            FieldOfView = startController.FieldOfView;
            AspectRatio = startController.AspectRatio;

            // Removing before adding keeps a single subscription when the same controller is used
            // in later lerps.
            this.startController.CameraProjectionEvent -= HandleProjectEvent;
            this.startController.CameraProjectionEvent += HandleProjectEvent;
            this.endController.CameraProjectionEvent -= HandleProjectEvent;
            this.endController.CameraProjectionEvent += HandleProjectEvent;

            UpdateProjection(0.0f);

            // Resetting to faded out at 0 makes every lerp start from the start pose, even if an
            // earlier one finished.
            fader.SetFaderValue(FadeState.FadedOut, 0.0f);
            fader.FadeIn(duration, null);
        }

        private void HandleProjectEvent(object sender, CameraProjectionEventArgs e)
        {
            // Recomputes the projection at the current fade progress; for example, at 0.3 the near
            // plane is 30% of the way from the start value to the end value.
            UpdateProjection(fader.FadeValue);
        }

        protected void UpdateProjection(float normalizedTime)
        {
            NearClipPlane = Mathf.Lerp(startController.NearClipPlane, endController.NearClipPlane, normalizedTime);
            FarClipPlane = Mathf.Lerp(startController.FarClipPlane, endController.FarClipPlane, normalizedTime);
            FieldOfView = Mathf.Lerp(startController.FieldOfView, endController.FieldOfView, normalizedTime);
            AspectRatio = Mathf.Lerp(startController.AspectRatio, endController.AspectRatio, normalizedTime);
            ProjectionMatrix = Matrix4x4Extension.Lerp(startController.ProjectionMatrix, endController.ProjectionMatrix, normalizedTime);

            OnCameraProjection();
        }

        /// <summary>
        /// Position and rotation are blended by normalizedTime. For example, at 0.5 between
        /// positions (0,0,0) and (0,0,10) the camera is at (0,0,5).
        /// </summary>
        public override void UpdateLerp(float normalizedTime, bool fadeIn = true)
        {
            // Interpolate position and rotation.
            Position = Vector3.Lerp(startController.Position, endController.Position, normalizedTime);
            Rotation = Quaternion.Lerp(startController.Rotation, endController.Rotation, normalizedTime);
            OnCameraPose();

            // Only need to update projection when it is changed. Mathf.Approximate did not give accurate result.
            if (startController.ProjectionMatrix != endController.ProjectionMatrix)
            {
                // Interpolate projection matrix.
                UpdateProjection(normalizedTime);
            }

            // Uses exact equality, so LerpEndEvent fires only when a step reports exactly 1 with
            // fadeIn true.
            if (fadeIn && normalizedTime == 1.0f)
            {
                OnLerpEnd();
            }
        }

        private void HandleFadeIn(object sender, FadeEventArgs e)
        {
            // Only the FadedIn and FadingIn states count as fading in, which allows LerpEndEvent
            // to be raised.
            UpdateLerp(e.FadeValue, (e.FadeState == FadeState.FadedIn || e.FadeState == FadeState.FadingIn));
        }

        private void OnLerpEnd()
        {
            var handler = LerpEndEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
