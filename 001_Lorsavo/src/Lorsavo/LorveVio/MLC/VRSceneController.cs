/*
 * Shows a VR scene on a scene layer. The camera controller starts from the layer's
 * camera with the scene's clip planes; zoom and projection transitions are applied to that camera.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    public class VRSceneController : SceneController
    {
        public VRSceneController(SceneManager sceneManager, LayerStackManager layerStackManager, HistoryStack historyStack)
            : base(sceneManager, layerStackManager, historyStack)
        {
        }

        protected override SceneLayer AcquireSceneLayer()
        {
            SceneLayer sceneLayer = LayerStackManager.AcquireLayer<SceneLayer>();
            Camera camera = sceneLayer.FirstCamera;
            if (scene.NearPlane > 0f)
            {
                camera.nearClipPlane = scene.NearPlane;
            }
            if (scene.FarPlane > 0f)
            {
                camera.farClipPlane = scene.FarPlane;
            }

            activeCameraController = new CameraController();
            activeCameraController.InitializeFromCamera(camera, zoomEndMatrix);
            return sceneLayer;
        }

        protected override void ReleaseSceneLayer()
        {
            LayerStackManager.Release(Layer);
        }

        protected override void UpdateProjectionMatrix()
        {
            Layer.FirstCamera.projectionMatrix = activeCameraController.ZoomMatrix * transitionMatrix * activeCameraController.ProjectionMatrix;
        }
    }
}
