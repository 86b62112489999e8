// Part of the stand-in for the Vuforia AR camera SDK. Each frame of an enabled VuforiaBehaviour it
// reports a new camera texture once, and the trackables updated while the object tracker runs.
using System;

namespace Vuforia
{
    public class VuforiaARController
    {
        static VuforiaARController instance;

        Action backgroundTextureChanged;
        Action trackablesUpdated;
        int reportedTexture = -1;

        public static VuforiaARController Instance { get { return instance ?? (instance = new VuforiaARController()); } }

        public void RegisterBackgroundTextureChangedCallback(Action callback) { backgroundTextureChanged += callback; }
        public void UnregisterBackgroundTextureChangedCallback(Action callback) { backgroundTextureChanged -= callback; }
        public void RegisterTrackablesUpdatedCallback(Action callback) { trackablesUpdated += callback; }
        public void UnregisterTrackablesUpdatedCallback(Action callback) { trackablesUpdated -= callback; }

        internal void UpdateFrame()
        {
            if (!CameraDevice.Instance.IsActive())
            {
                reportedTexture = -1;
                return;
            }
            if (VuforiaRenderer.Instance.IsVideoBackgroundInfoAvailable() && reportedTexture != VuforiaRenderer.Instance.Version)
            {
                reportedTexture = VuforiaRenderer.Instance.Version;
                if (backgroundTextureChanged != null) backgroundTextureChanged();
            }
            ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            if (tracker != null && tracker.IsActive && trackablesUpdated != null)
            {
                trackablesUpdated();
            }
        }
    }
}
