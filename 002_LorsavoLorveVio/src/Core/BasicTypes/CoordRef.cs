namespace Lorsavo.LorveVio.Core.BasicTypes
{
    /// <summary>
    /// The space a pose is read or set in: the parent's (Local) or the world's.
    /// </summary>
    public enum CoordRef
    {
        Local,
        World
    }
}
