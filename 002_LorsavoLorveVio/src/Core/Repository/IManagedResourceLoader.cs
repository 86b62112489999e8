/*
 * Extends the typed resource loader with access to its resource cache.
 */
namespace Lorsavo.LorveVio.Core.Repository
{
    public interface IManagedResourceLoader<T> : IResourceLoader<T>
    {
        IResourceCache ResourceCache { get; }
    }
}
