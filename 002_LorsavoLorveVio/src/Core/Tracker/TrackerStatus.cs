namespace Lorsavo.LorveVio.Core.Tracker
{
    /// <summary>
    /// The state of a tracker.
    /// </summary>
    public enum TrackerStatus
    {
        NotInitialized,
        Initialized,
        CameraRunning,
        Tracking,
        Paused,
        Off
    }
}
