/*
 * Adds typed, id-keyed lookup, insertion and release to the non-generic resource cache contract.
 */
namespace Lorsavo.LorveVio.Core.Repository
{
    public interface IResourceCache<T> : IResourceCache
    {
        bool HasResource(string id);

        T GetResource(string id);

        void AddResource(string id, T resource);

        void ReleaseResource(string id);
    }
}
