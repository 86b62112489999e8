/*
 * Makes the camera on this GameObject follow the camera of a ProjectionMatrixManager, copying its
 * world pose and its projection. Awake injects dependencies and asks matchMaker to report the
 * manager. When the manager appears, this component subscribes to its position and settings
 * events, copies everything once, and copies again on each event. Three serialized flags choose
 * whether the transform is followed, whether the projection is followed, and whether the whole
 * matrix or only the field of view is copied.
 */
using UnityEngine;
using Lorsavo.LorveVio.Experience.ARCameraManagement;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using System;
using Lorsavo.LorveVio.Core.IoC;

namespace Lorsavo.LorveVio.Project {
    [RequireComponent(typeof(Camera))]
    public class CopyARCamera : MonoBehaviourWithLogger
    {
        [Inject] protected MatchMaker matchMaker;

        [SerializeField] bool isUpdateTransform = true;
        [SerializeField] bool isUpdateProjection = true;
        [SerializeField] bool isCopyProjectionMatrix = false;
        
        private Camera targetCamera;
        private ProjectionMatrixManager cameraManager = null;

        private void Awake()
        {
            // Must come first, because matchMaker is set by injection and the lines after it use
            // it.
            IoCContainer.Instance.BuildUp(this);
            targetCamera = GetComponent<Camera>();
            matchMaker.AddModuleChecker<ProjectionMatrixManager>(HandleCameraManagerAppeared);
        }

        private void RegisterCameraHandler()
        {
            // Removing first stops a manager reported more than once from getting duplicate
            // handlers; removing a handler that was never added does nothing.
            UnregisterCameraHandler();
            cameraManager.EventCameraPositionUpdated += HandleEventCameraPositionUpdated;
            cameraManager.EventCameraSettingsChanged += HandleEventCameraSettingsChanged;
        }

        private void UnregisterCameraHandler()
        {
            cameraManager.EventCameraPositionUpdated -= HandleEventCameraPositionUpdated;
            cameraManager.EventCameraSettingsChanged -= HandleEventCameraSettingsChanged;
        }

        private void UpdateCameraSettings()
        {
            if (!isUpdateProjection)
                return;

            if (targetCamera != null && cameraManager != null)
            {
                // Copying the matrix gives this camera the source's full projection; the other
                // branch sets only a field of view computed from the source matrix.
                if (isCopyProjectionMatrix)
                {
                    targetCamera.projectionMatrix = cameraManager.Camera.projectionMatrix;
                    targetCamera.fieldOfView = cameraManager.Camera.fieldOfView;
                }
                else
                {
                    targetCamera.fieldOfView = cameraManager.Camera.projectionMatrix.ComputeFieldOfView();
                }
            }
        }

        private void UpdateCameraTransform()
        {
            if (!isUpdateTransform)
                return;

            if (targetCamera != null && cameraManager != null)
            {
                // Copied in world space, so the two cameras line up even under different parents.
                targetCamera.transform.position = cameraManager.Camera.transform.position;
                targetCamera.transform.rotation = cameraManager.Camera.transform.rotation;
            }
        }

        void HandleCameraManagerAppeared(object sender, MatchMakerArgs matchMakerArgs)
        {
            cameraManager = (ProjectionMatrixManager)matchMakerArgs.Object;
            RegisterCameraHandler();
            UpdateCameraSettings();
            UpdateCameraTransform();
        }

        void HandleEventCameraPositionUpdated(object sender, EventArgs e)
        {
            UpdateCameraTransform();
        }

        void HandleEventCameraSettingsChanged(object sender, EventArgs e)
        {
            UpdateCameraSettings();
        }
    }
}
