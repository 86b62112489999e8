namespace Lorsavo.LorveVio.Core.Tracker
{
    /// <summary>
    /// The kind of data set a tracker uses.
    /// </summary>
    public enum TrackerSubType
    {
        Xml,
        Regular,
        Gravity,
        Slam,
        MidAir
    }
}
