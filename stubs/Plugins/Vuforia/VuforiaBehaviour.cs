// Part of the stand-in for the Vuforia AR camera SDK. The AR camera's object: its transform is the
// camera pose relative to the targets, set by the host. While enabled and Vuforia is up, it turns the camera on and
// runs the frame's callbacks.
using UnityEngine;

namespace Vuforia
{
    public class VuforiaBehaviour : MonoBehaviour
    {
        static VuforiaBehaviour instance;

        public static VuforiaBehaviour Instance { get { return instance; } }

        void Awake()
        {
            instance = this;
        }

        void Update()
        {
            if (!VuforiaManager.Instance.Initialized)
            {
                return;
            }
            if (!CameraDevice.Instance.IsActive())
            {
                CameraDevice.Instance.Init();
                CameraDevice.Instance.Start();
            }
            VuforiaARController.Instance.UpdateFrame();
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
