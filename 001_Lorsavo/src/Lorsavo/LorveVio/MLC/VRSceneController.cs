/*
 * Shows a VR scene on a scene layer, the way an AR scene is shown: the camera controller starts
 * from the layer's camera with the scene's clip planes; zoom and projection transitions are
 * applied to that camera.
 */
namespace Lorsavo.LorveVio.MLC
{
    public class VRSceneController : ARSceneController
    {
        public VRSceneController(SceneManager sceneManager, LayerStackManager layerStackManager, HistoryStack historyStack)
            : base(sceneManager, layerStackManager, historyStack)
        {
        }
    }
}
