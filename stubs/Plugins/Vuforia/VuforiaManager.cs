// Part of the stand-in for the Vuforia AR camera SDK.
namespace Vuforia
{
    public class VuforiaManager
    {
        static VuforiaManager instance;

        public static VuforiaManager Instance { get { return instance ?? (instance = new VuforiaManager()); } }

        public bool Initialized { get; private set; }

        public void Init()
        {
            Initialized = VuforiaRuntime.Instance.HasInitialized;
        }

        public void Deinit()
        {
            Initialized = false;
        }
    }
}
