/*
 * Recomposes the camera's projection before every render from all IProjectionMatrixChanger objects
 * known to matchMaker, and tells listeners such as CopyARCamera about position and projection
 * changes. The changer list is loaded in ModuleAwake and rebuilt, sorted by ascending priority,
 * whenever matchMaker adds or removes a changer. Each frame the camera matrix is updated first,
 * then a cached matrix and the field of view exposed by Fov. Each of these two steps raises
 * EventCameraSettingsChanged when its result differs from the previous frame, so one change can
 * raise the event twice.
 */
using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ARCameraManagement
{
    public class ProjectionMatrixManager : Module
    {
        public event EventHandler EventCameraPositionUpdated = delegate { };
        public event EventHandler EventCameraSettingsChanged = delegate { };

        /// <summary>
        /// True applies the combined changer matrix on top of the camera's default projection;
        /// false replaces that projection with it.
        /// </summary>
        public bool multiplyDefaultCamMatrix = false;
        private float fov = 0f;
        public float Fov { get => fov; }
        /// <summary>
        /// Kept sorted by ascending GetPriority; List.Sort is not stable, so changers with equal
        /// priority have no fixed relative order.
        /// </summary>
        List<IProjectionMatrixChanger> listChangers = new List<IProjectionMatrixChanger>();
        Matrix4x4 proj = Matrix4x4.identity;

        public override void ModuleAwake() {
            matchMaker.SubscribeToObjectAddedEvent<IProjectionMatrixChanger>(HandleSettingsSourcesChanged);
            matchMaker.SubscribeToObjectRemovedEvent<IProjectionMatrixChanger>(HandleSettingsSourcesChanged);
            UpdateChangerList();
        }

        /// <summary>
        /// UpdateCameraMatrix must run first, because in multiply mode the second step reads the
        /// camera matrix it has just set.
        /// </summary>
        void OnPreRender() {
            UpdateCameraMatrix();
            UpdateCameraMatrixWithoutAfterEffect();
        }

        void OnDestroy()
        {
            matchMaker.UnSubscribeFromObjectAddedEvent<IProjectionMatrixChanger>(HandleSettingsSourcesChanged);
            matchMaker.UnSubscribeFromObjectRemovedEvent<IProjectionMatrixChanger>(HandleSettingsSourcesChanged);
        }
        
        void UpdateChangerList() {
            listChangers.Clear();
            listChangers.AddRange(matchMaker.GetMultiple<IProjectionMatrixChanger>());
            listChangers.Sort(PrioritySorter);
        }

        int PrioritySorter(IProjectionMatrixChanger c1, IProjectionMatrixChanger c2) {
            return c1.GetPriority().CompareTo(c2.GetPriority());
        }

        /// <summary>
        /// Looked up on every access, so the Camera must be on the same GameObject.
        /// </summary>
        private Camera cam {
            get { return GetComponent<Camera>(); }
        }

        private void UpdateCameraMatrix()
        {
            Matrix4x4 oldMatrix = cam.projectionMatrix;
            float oldFov = cam.fieldOfView;
            // Starting from the default projection each frame stops earlier effects from
            // compounding, while oldMatrix still holds last frame's result for the change test.
            cam.ResetProjectionMatrix();
            if (listChangers.Count > 0)
            {
                Matrix4x4 effectMatrix = listChangers[0].GetProjectionMatrix();
                // Multiplies in ascending priority order, so changers A, B and C give A * B * C;
                // matrix products depend on order, so changing priorities changes the result.
                for (int i = 1; i < listChangers.Count; i++)
                    effectMatrix = effectMatrix * listChangers[i].GetProjectionMatrix();

                if (multiplyDefaultCamMatrix)
                {
                    cam.projectionMatrix = effectMatrix * cam.projectionMatrix;
                }
                else
                {
                    // The field of view comes from the last, highest-priority changer's matrix
                    // alone, not from the product.
                    float fov = listChangers[listChangers.Count - 1].GetProjectionMatrix().ComputeFieldOfView();
                    cam.projectionMatrix = effectMatrix;
                    cam.fieldOfView = fov;
                }
            }
            if (oldMatrix != cam.projectionMatrix || Mathf.Abs(oldFov - cam.fieldOfView) > float.Epsilon)
            {
                OnCameraSettingsChanged();
            }
        }

        private void UpdateCameraMatrixWithoutAfterEffect()
        {
            Matrix4x4 oldMatrix = proj;
            float oldFov = fov;
            float newFov = 0f;
            // With no changers the cached values become identity and 0, which raises the event
            // once if they were different before.
            Matrix4x4 newMatrix = Matrix4x4.identity;

            if (listChangers.Count > 0)
            {
                Matrix4x4 effectMatrix = listChangers[0].GetProjectionMatrix();
                for (int i = 1; i < listChangers.Count; i++)
                    effectMatrix = effectMatrix * listChangers[i].GetProjectionMatrix();

                if (multiplyDefaultCamMatrix)
                {
                    // UpdateCameraMatrix has already multiplied the effect into the camera's matrix.
                    newMatrix = cam.projectionMatrix;
                    newFov =  newMatrix.ComputeFieldOfView();
                }
                else
                {
                    newFov = listChangers[listChangers.Count - 1].GetProjectionMatrix().ComputeFieldOfView();
                    newMatrix = effectMatrix;
                }
            }
            if (oldMatrix != newMatrix || Mathf.Abs(oldFov - newFov) > float.Epsilon)
            {
                proj = newMatrix;
                fov = newFov;
                OnCameraSettingsChanged();
            }
        }

        void HandleSettingsSourcesChanged(object sender, MatchMakerArgs args) {
            UpdateChangerList();
        }

        void OnCameraPositionUpdated() {
            EventCameraPositionUpdated(this, EventArgs.Empty);
        }

        void OnCameraSettingsChanged()
        {
            EventCameraSettingsChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each of these setters moves the transform and then raises EventCameraPositionUpdated so
        /// that followers can copy the new pose.
        /// </summary>
        public void SetLocalPosition(Vector3 position) {
            transform.localPosition = position;
            OnCameraPositionUpdated();
        }

        public void SetLocalEuler(Vector3 euler) {
            transform.localEulerAngles = euler;
            OnCameraPositionUpdated();
        }
        
        public void SetLocalRot(Quaternion rotation) {
            transform.localRotation = rotation;
            OnCameraPositionUpdated();
        }

        public Camera Camera
        {
            get { return cam; }
        }
    }
}
