/*
 * Rewrites resource ids through an ordered chain of filter functions. Each filter is registered
 * with the set of resource types it applies to. Process passes the id through every filter whose
 * types cover the requested type, feeding each filter's output into the next filter.
 */
using System.Collections.Generic;

namespace Lorsavo.LorveVio.Core.Repository
{
    public class ResourceIdFilter
    {
        private class FilterInfo
        {
            public FilterInfo(FilterFunc filter, ResourceType applyForTypes)
            {
                Filter = filter;
                ApplyForTypes = applyForTypes;
            }

            public FilterFunc Filter { get; private set; }
            public ResourceType ApplyForTypes { get; private set; }
        }

        private List<FilterInfo> filters;

        public ResourceIdFilter()
        {
            filters = new List<FilterInfo>();
        }

        public string Process(string resourceId, ResourceType resourceType)
        {
            foreach (var entry in filters) {
                // The test passes only when every bit of resourceType is set in ApplyForTypes. A
                // filter for Texture|Sprite therefore runs for Texture, but not for Texture|Video.
                // A resourceType with no bits set matches every filter.
                if ((entry.ApplyForTypes & resourceType) == resourceType) {
                    // The filters chain: the id that a later filter receives is whatever the
                    // earlier matching filters returned, not the original id.
                    resourceId = entry.Filter(resourceId, resourceType);
                }
            }
            return resourceId;
        }

        public void AddFilterFunc(FilterFunc filter, ResourceType applyForTypes, bool addFirst = false)
        {
            // With addFirst set, the filter is inserted at index 0, so it runs before every filter
            // registered so far. Otherwise it is appended and runs last.
            filters.Insert(addFirst ? 0 : filters.Count, new FilterInfo(filter, applyForTypes));
        }

        public static string DefaultResourceFilter(string resourceId)
        {
            return resourceId;
        }

        public delegate string FilterFunc(string resourceId, ResourceType resourceType);
    }
}
