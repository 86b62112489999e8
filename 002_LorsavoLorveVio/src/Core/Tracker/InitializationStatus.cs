namespace Lorsavo.LorveVio.Core.Tracker
{
    /// <summary>
    /// The outcome of a tracker's initialization.
    /// </summary>
    public enum InitializationStatus
    {
        Fail,
        Success,
        LicenseError,
        NoCameraAccess
    }
}
