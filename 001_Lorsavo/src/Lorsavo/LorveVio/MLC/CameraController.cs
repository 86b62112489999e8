/*
 * Holds a camera pose (position, rotation) and its projection (field of view, aspect, clip planes,
 * projection and zoom matrices), and raises events when either is published. InitializeFromCamera
 * copies both from a Unity camera. Derived controllers set the protected properties and then call
 * OnCameraPose or OnCameraProjection.
 */
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    public class CameraController
    {
        /// <summary>
        /// One args object of each kind is reused for every event, so subscribers receive the same
        /// instance each time and should copy values they need to keep.
        /// </summary>
        protected CameraPoseEventArgs cameraPoseEventArgs;
        protected CameraProjectionEventArgs cameraProjectionEventArgs;

        public CameraController()
        {
            ZoomMatrix = Matrix4x4.identity;
            ProjectionMatrix = Matrix4x4.identity;
            Position = Vector3.zero;
            Rotation = Quaternion.identity;
            cameraPoseEventArgs = new CameraPoseEventArgs(Vector3.zero, Quaternion.identity);
            cameraProjectionEventArgs = new CameraProjectionEventArgs(Matrix4x4.identity);
        }

        public event EventHandler<CameraProjectionEventArgs> CameraProjectionEvent;

        public event EventHandler<CameraPoseEventArgs> CameraPoseEvent;
        public float FieldOfView { get; protected set; }

        public float AspectRatio { get; protected set; }

        public float NearClipPlane { get; protected set; }

        public float FarClipPlane { get; protected set; }

        public Matrix4x4 ZoomMatrix { get; set; }

        public Matrix4x4 ProjectionMatrix { get; protected set; }

        public Vector3 Position { get; protected set; }

        public Quaternion Rotation { get; protected set; }

        /// <summary>
        /// A point one unit ahead along the view direction; at position (0,0,0) with identity
        /// rotation it is (0,0,1).
        /// </summary>
        public virtual Vector3 LookAt { get { return Position + Rotation * Vector3.forward; } }

        public virtual void InitializeFromCamera(Camera camera, Matrix4x4 zoomMatrix)
        {
            // The projection is set and announced before the pose, so projection subscribers run
            // before pose subscribers.
            InitializeProjectionFromCamera(camera, zoomMatrix);

            Position = camera.transform.position;
            Rotation = camera.transform.rotation;

            OnCameraPose();
        }

        public virtual void InitializeProjectionFromCamera(Camera camera, Matrix4x4 zoomMatrix)
        {
            FieldOfView = camera.fieldOfView;
            AspectRatio = camera.aspect;
            NearClipPlane = camera.nearClipPlane;
            FarClipPlane = camera.farClipPlane;
            ProjectionMatrix = camera.projectionMatrix;
            ZoomMatrix = zoomMatrix;

            OnCameraProjection();
        }

        protected void OnCameraProjection()
        {
            // The reused args are updated only when there are subscribers.
            var handler = CameraProjectionEvent;
            if (handler != null)
            {
                cameraProjectionEventArgs.ProjectionMatrix = ProjectionMatrix;
                handler(this, cameraProjectionEventArgs);
            }
        }

        protected void OnCameraPose()
        {
            var handler = CameraPoseEvent;
            if (handler != null)
            {
                cameraPoseEventArgs.Position = Position;
                cameraPoseEventArgs.Rotation = Rotation;
                handler(this, cameraPoseEventArgs);
            }
        }
    }
}
