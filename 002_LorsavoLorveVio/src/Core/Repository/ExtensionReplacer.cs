/*
 * Builds resource-id filters that swap one file extension for another, by default turning the
 * listed video extensions into ".mp4".
 */
using System;
using System.Collections.Generic;

namespace Lorsavo.LorveVio.Core.Repository
{
    public static class ExtensionReplacer
    {
        public static string[] DefaultVideoFrom = new string[] { ".movie", ".video", ".mp4", ".ogv" };
        public static string DefaultVideoTo = ".mp4";

        /// <summary>Configure the filter</summary>
        /// <returns>Filter.</returns>
        public static ResourceIdFilter.FilterFunc GetFor(IEnumerable<string> from, string to)
        {
            return delegate (string resourceId, ResourceType resourceType)
            {
                // GetExtension keeps the dot and looks only at the last suffix, and the match is
                // case-sensitive. "clip.ogv" becomes "clip.mp4", while "clip.OGV" is left
                // unchanged; resourceType is ignored.
                var ext = System.IO.Path.GetExtension(resourceId);
                if (System.Linq.Enumerable.Contains(from, ext))
                {
                    resourceId = resourceId.Substring(0, resourceId.Length - ext.Length);
                    resourceId = resourceId + to;
                }
                return resourceId;
            };
        }
    }
}
