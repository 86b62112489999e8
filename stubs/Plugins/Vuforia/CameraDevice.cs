// Part of the stand-in for the Vuforia AR camera SDK. No device: the camera is only on or off.
namespace Vuforia
{
    public class CameraDevice
    {
        static CameraDevice instance;

        bool initialized;
        bool active;

        public static CameraDevice Instance { get { return instance ?? (instance = new CameraDevice()); } }

        public bool Init()
        {
            initialized = true;
            return true;
        }

        public bool Start()
        {
            active = initialized;
            return active;
        }

        public bool Stop()
        {
            active = false;
            return true;
        }

        public bool Deinit()
        {
            initialized = false;
            active = false;
            return true;
        }

        public bool IsActive()
        {
            return active;
        }
    }
}
