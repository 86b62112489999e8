/*
 * Non-generic view of a resource cache: a settable priority, an unused-entry count, removal
 * bounded by maxReleaseCount, and its resource names.
 */
using System.Collections.Generic;

namespace Lorsavo.LorveVio.Core.Repository
{
    public interface IResourceCache
    {
        int Priority { get; set; }

        int UnusedResourcesCount { get; }

        void RemoveUnusedResources(int maxReleaseCount);

        ICollection<string> GetResources();
    }
}
