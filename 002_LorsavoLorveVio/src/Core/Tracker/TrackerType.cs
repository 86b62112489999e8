namespace Lorsavo.LorveVio.Core.Tracker
{
    /// <summary>
    /// The tracker implementations, by the name the tracking configuration gives them.
    /// </summary>
    public enum TrackerType
    {
        Fake,
        Vuforia
    }
}
