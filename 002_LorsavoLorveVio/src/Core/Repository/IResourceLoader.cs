/*
 * A typed loader keyed by resource id: loads arrive through a promise, and ReleaseResources takes
 * any number of ids at once.
 */
using Lorsavo.LorveVio.Core.Async;

namespace Lorsavo.LorveVio.Core.Repository
{
    public interface IResourceLoader<T>
    {
        bool HasResource(string resourceId);

        IPromise<T> LoadResource(string resourceId);

        void ReleaseResource(string resourceId);

        void ReleaseResources(params string[] resourceIds);
    }
}
