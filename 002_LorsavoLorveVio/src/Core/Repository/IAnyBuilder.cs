namespace Lorsavo.LorveVio.Core.Repository
{
    /// <summary>
    /// Marks a builder of resource URLs and/or file paths.
    /// </summary>
    public interface IAnyBuilder
    {
    }
}
