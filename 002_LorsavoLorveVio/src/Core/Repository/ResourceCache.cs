/*
 * Caches resources by string id while holding only weak references to them, so the cache alone
 * never keeps a resource alive. Entries are added or replaced with AddResource. GetResource looks
 * up the weak reference, reads its target and runs it through IsResourceValid. If the target has
 * been collected or fails the optional validator, the entry is evicted on that same call, so stale
 * entries stay in the dictionary until they are next looked up.
 */
using System;
using System.Collections.Generic;

namespace Lorsavo.LorveVio.Core.Repository
{
    /// <summary>
    /// Resource cache which stores weak references to all added resources. You need to hold a strong reference somewhere
    /// to prevent the garbage collection from deleting it.
    /// </summary>
    /// <typeparam name="TResource">The type of the cached resource.</typeparam>
    internal class ResourceCache<TResource> where TResource : class
    {
        /// <summary>
        /// Values are WeakReference wrappers, never the resources themselves. An entry whose target
        /// is already collected stays here until GetResource or RemoveResource drops it.
        /// </summary>
        private readonly Dictionary<string, WeakReference> resources;

        /// <summary>
        /// This is null when the parameterless constructor is used. In that case, the only check a
        /// resource must pass is that it is not null.
        /// </summary>
        private readonly System.Func<TResource, bool> validator;

        /// <summary>
        /// Creates a new resource cache.
        /// </summary>
        internal ResourceCache()
        {
            resources = new Dictionary<string, WeakReference>();
        }

        /// <summary>
        /// Creates a new resource cache.
        /// </summary>
        /// <param name="validator">Function for validating the cached resources.</param>
        internal ResourceCache(System.Func<TResource, bool> validator) : this()
        {
            // The chained this() call runs first and creates the dictionary, so both constructors
            // produce a usable cache.
            this.validator = validator;
        }

        /// <summary>
        /// Stores resource with given id.
        /// </summary>
        /// <param name="resourceId">Id for the resource.</param>
        /// <param name="resource">Resource to store.</param>
        internal void AddResource(string resourceId, TResource resource)
        {
            // The indexer replaces any existing entry for the same id instead of throwing, so
            // adding a resource again simply rebinds the id.
            resources[resourceId] = new WeakReference(resource);
        }

        /// <summary>
        /// Removes resource with given id.
        /// </summary>
        /// <param name="resourceId">Id for the resource to remove.</param>
        internal void RemoveResource(string resourceId)
        {
            resources.Remove(resourceId);
        }

        /// <summary>
        /// Returns the resource with given id.
        /// </summary>
        /// <param name="resourceId">Id for the resource.</param>
        /// <returns>Resource with given id or null if not found. If the weak reference has already been collected this
        /// method will remove it from the cache and return null.</returns>
        internal TResource GetResource(string resourceId)
        {
            WeakReference weakResource;
            // TryGetValue leaves weakResource null for an unknown id, so a single null check
            // covers the miss.
            resources.TryGetValue(resourceId, out weakResource);
            if (weakResource == null) {
                return null;
            }

            // If the reference for the resource has already been collected
            // remove it from the resource dictionary. Also if the validation has failed
            var resource = weakResource.Target as TResource;
            if (IsResourceValid(resource)) {
                return resource;
            }
            else {
                // The entry is dropped when the target is alive but the validator rejects it, not
                // only when it was collected. A later AddResource is the only way to bring it
                // back.
                RemoveResource(resourceId);
                return null;
            }
        }
        
        /// <summary>
        /// The null check comes first, so the validator is never called with null. For example, a
        /// collected target gives false without invoking the validator, and a live target with no
        /// validator gives true.
        /// </summary>
        private bool IsResourceValid(TResource resource)
        {
            if (resource == null)
                return false;
            return (validator == null || validator(resource));
        }
    }
}
