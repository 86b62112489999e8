/*
 * Base of the controllers that move a camera between a start and an end controller: UpdateLerp
 * sets the pose (and projection) for a normalized time from 0 (start) to 1 (end).
 */
namespace Lorsavo.LorveVio.MLC
{
    public abstract class LerpCameraController : CameraController
    {
        protected CameraController startController;
        protected CameraController endController;

        protected LerpCameraController(Core.UnityUtils.IUnityProvider unityProvider)
        {
        }

        /// <summary>
        /// The controllers UpdateLerp blends from (time 0) and to (time 1).
        /// </summary>
        public void SetControllers(CameraController startController, CameraController endController)
        {
            this.startController = startController;
            this.endController = endController;
        }

        public abstract void UpdateLerp(float normalizedTime, bool fadeIn = true);
    }
}
