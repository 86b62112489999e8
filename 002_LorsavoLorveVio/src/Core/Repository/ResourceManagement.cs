/*
 * Reference-counted loading and release of resources held as promises. ResourceLoader counts each
 * LoadResource per id, reuses a cached promise or starts a repository load, and on the last
 * ReleaseResource hands the id to its IResourceCache. DestroyImmediateCache destroys the resource
 * at that point. TimestampCache only records when the resource became unused and destroys it
 * later, oldest first, when RemoveUnusedResources runs. ResourceManager collects loaders and their
 * caches and sweeps the caches in Priority order. ResourceGroupLoader remembers the ids it loaded
 * so they can all be released at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorsavo.LorveVio.Core.Logger;

namespace Lorsavo.LorveVio.Core.Repository
{
    /// <summary>
    /// This cache destroys a resource as soon as it is released and keeps no unused entries. That
    /// is why its unused count is always 0 and its sweep does nothing.
    /// </summary>
    public class DestroyImmediateCache<T> : IResourceCache<T> where T : class
    {
        private static ILogger Log = LoggerFactory.GetLogger(string.Format("IResourceLoader<{0}>", typeof(T).Name));
        /// <summary>
        /// The callback receives the id and the stored value just before the entry is removed. It
        /// is called only from ReleaseResource.
        /// </summary>
        private Action<string, T> removeResourceAction;
        private Dictionary<string, T> resources;

        public DestroyImmediateCache(Action<string, T> removeResourceAction)
        {
            this.removeResourceAction = removeResourceAction;
            this.resources = new Dictionary<string, T>();
        }

        public int Priority { get; set; }

        public int UnusedResourcesCount
        {
            get { return 0; }
        }

        public void RemoveUnusedResources(int maxReleaseCount)
        {
            return;
        }

        public bool HasResource(string id)
        {
            return resources.ContainsKey(id);
        }

        public T GetResource(string id)
        {
            T value;
            if (resources.TryGetValue(id, out value))
            {
                return value;
            }

            return null;
        }

        public void AddResource(string id, T resource)
        {
            // Dictionary.Add throws on a duplicate id. ResourceLoader only adds after GetResource
            // returned null, which avoids that case.
            resources.Add(id, resource);
        }

        public void ReleaseResource(string id)
        {
            // Releasing an id twice logs an error and returns, so the destroy callback runs at
            // most once per stored entry.
            if (!resources.ContainsKey(id))
            {
                Log.ErrorFormat("The resource with the id '{0}' is already released.", id);
                return;
            }

            removeResourceAction(id, resources[id]);
            resources.Remove(id);
        }

        public ICollection<string> GetResources()
        {
            // This returns the dictionary's live key collection, not a copy, so it reflects later
            // adds and releases.
            return resources.Keys;
        }
    }

    public class ReferenceCounter
    {
        /// <summary>
        /// Holds one count per id. Entries are never removed; an id whose count has dropped to 0
        /// stays at 0.
        /// </summary>
        private Dictionary<string, int> references;

        public ReferenceCounter()
        {
            references = new Dictionary<string, int>();
        }

        public int GetReferenceCount(string resourceId)
        {
            // An unknown id reports 0, just like an id whose count has been released to 0.
            int referenceCount = 0;
            if (references.TryGetValue(resourceId, out referenceCount))
            {
                return referenceCount;
            }

            return referenceCount;
        }

        public void AddReference(string resourceId)
        {
            int count = 0;
            if (references.TryGetValue(resourceId, out count))
            {
                references[resourceId] = count + 1;
            }
            else
            {
                references.Add(resourceId, 1);
            }
        }

        /// <summary>
        /// Returns true if the resource still have references
        /// </summary>
        public bool RemoveReference(string resourceId)
        {
            int count = 0;
            if (references.TryGetValue(resourceId, out count))
            {
                // The count is clamped so extra releases cannot go negative. For example, a count
                // of 1 becomes 0 and the method returns false, and a second release keeps it at 0.
                count = UnityEngine.Mathf.Max(0, count - 1);
                references[resourceId] = count;
            }

            // This also returns false for ids that were never added. As a result,
            // ResourceLoader.ReleaseResource forwards the release to the cache even for an id it
            // never loaded.
            return count > 0;
        }
    }

    public class ResourceGroupLoader<T>
    {
        /// <summary>
        /// The list may hold the same id more than once, one entry for each LoadResource call. Each
        /// entry is matched by one release.
        /// </summary>
        private List<string> resourceIds;
        private IResourceLoader<T> resourceLoader;

        public ResourceGroupLoader(IResourceLoader<T> resourceLoader)
        {
            resourceIds = new List<string>();
            this.resourceLoader = resourceLoader;
        }

        public Async.IPromise<T> LoadResource(string resourceId)
        {
            resourceIds.Add(resourceId);
            return resourceLoader.LoadResource(resourceId);
        }

        public void ReleaseResource(string resourceId)
        {
            // List.Remove drops only the first occurrence, so an id loaded twice stays listed once
            // after one release.
            resourceIds.Remove(resourceId);
            resourceLoader.ReleaseResource(resourceId);
        }

        public void ReleaseAllResources()
        {
            // Every recorded entry is released, including duplicates, so each load made through
            // this group gives back its reference.
            foreach (var resourceId in resourceIds)
            {
                resourceLoader.ReleaseResource(resourceId);
            }

            resourceIds.Clear();
        }
    }

    public class ResourceLoader<T> : IManagedResourceLoader<T> where T : class
    {
        private static ILogger Log = LoggerFactory.GetLogger(string.Format("IResourceLoader<{0}>", typeof(T).Name));
        /// <summary>
        /// The cache stores promises rather than loaded values. A second request for the same id,
        /// even one made while loading is still pending, gets the same promise instead of a new
        /// load.
        /// </summary>
        private IResourceCache<Async.IPromise<T>> resourceCache;
        private Func<string, Async.IPromise<T>> repositoryLoader;
        private ReferenceCounter resourceReferences;

        public ResourceLoader(IResourceCache<Async.IPromise<T>> resourceCache,
            Func<string, Async.IPromise<T>> repositoryLoader)
        {
            this.resourceCache = resourceCache;
            this.repositoryLoader = repositoryLoader;
            resourceReferences = new ReferenceCounter();
        }

        /// <summary>
        /// Destruction is deferred through OnResolved, so destroyAction receives the loaded data
        /// rather than the promise.
        /// </summary>
        public static void DestroyResource(string id, Async.IPromise<T> resource, Action<T> destroyAction)
        {
            resource.OnResolved(resourceData =>
            {
                Log.Info("Destroy resource with the id: " + id);
                destroyAction(resourceData);
            });
        }

        public IResourceCache ResourceCache
        {
            get { return resourceCache; }
        }

        public bool HasResource(string resourceId)
        {
            return resourceCache.HasResource(resourceId);
        }

        public Async.IPromise<T> LoadResource(string resourceId)
        {
            // A reference is counted on every call, whether or not the cache already has the
            // resource. Each LoadResource must therefore be paired with exactly one
            // ReleaseResource.
            resourceReferences.AddReference(resourceId);
            var resource = resourceCache.GetResource(resourceId);
            if (resource == null)
            {
                // The promise that gets cached and returned is the one produced by Catch, whose
                // handler logs the failing id.
                resource = repositoryLoader(resourceId).Catch(error =>
                {
                    Log.ErrorFormat("Error loading resource with the id: '{0}'.", resourceId);
                });
                // The promise is cached immediately, before loading finishes, so concurrent
                // requests for the id share this single load.
                resourceCache.AddResource(resourceId, resource);
            }

            return resource;
        }

        public void ReleaseResource(string resourceId)
        {
            // Example: two loads of one id followed by one release leave the count at 1, so the
            // resource is kept. The second release brings the count to 0 and hands the id to the
            // cache. With TimestampCache, that only marks the id as unused.
            bool stillReferenced = resourceReferences.RemoveReference(resourceId);
            if (!stillReferenced)
            {
                resourceCache.ReleaseResource(resourceId);
            }
        }

        public void ReleaseResources(params string[] resourceIds)
        {
            foreach (var resourceId in resourceIds)
            {
                ReleaseResource(resourceId);
            }
        }
    }

    public class ResourceManager : IResourceManager
    {
        private static ILogger Log = LoggerFactory.GetLoggerForClass();
        /// <summary>
        /// Loaders of different T share this list as objects. GetResourceLoader recovers the typed
        /// loader with a type test.
        /// </summary>
        private List<object> resourceLoaders;
        private List<IResourceCache> resourceCaches;

        public ResourceManager()
        {
            resourceLoaders = new List<object>();
            resourceCaches = new List<IResourceCache>();
        }

        public event EventHandler RemoveUnusedResourcesEvent;

        public void RegisterResourceLoader<T>(IManagedResourceLoader<T> loader) where T : class
        {
            resourceLoaders.Add(loader);
            resourceCaches.Add(loader.ResourceCache);
        }

        public IResourceLoader<T> GetResourceLoader<T>() where T : class
        {
            foreach (var loader in resourceLoaders)
            {
                // The first registered loader that implements IResourceLoader<T> wins, so a later
                // loader for the same T is never returned. If none matches, the method returns
                // null.
                var resourceLoader = loader as IResourceLoader<T>;
                if (resourceLoader != null)
                {
                    return resourceLoader;
                }
            }

            return null;
        }

        public void RemoveUnusedResources()
        {
            Log.Info("Remove unused resources");
            // The stored list is sorted in place on every sweep, so caches with a lower Priority
            // value free their resources first.
            resourceCaches.Sort((x, y) => x.Priority.CompareTo(y.Priority));
            foreach (var cache in resourceCaches)
            {
                // Each cache frees at most 20 resources per sweep. Freeing more unused resources
                // takes further calls.
                cache.RemoveUnusedResources(20);
            }

            // The event is raised only after every cache has been swept.
            OnRemoveUnusedResources();
        }

        public void LogUsedResources()
        {
            int resourceCount = 0;
            foreach (var cache in resourceCaches)
            {
                // GetResources also lists entries that TimestampCache has marked unused but not
                // yet destroyed, so those are counted as unreleased here.
                if (cache.GetResources().Count > 0)
                {
                    Log.Info("Cache of type: " + cache.GetType());
                    foreach (var resourceId in cache.GetResources())
                    {
                        Log.Debug("Resource-Id: " + resourceId);
                        resourceCount++;
                    }
                }
            }

            if (resourceCount > 0)
            {
                Log.ErrorFormat("There are '{0}' unreleased resources.", resourceCount);
            }
            else
            {
                Log.Info("All resources are released.");
            }
        }

        private void OnRemoveUnusedResources()
        {
            // The delegate is copied into a local first, so an unsubscribe between the null check
            // and the call cannot leave a null to invoke.
            var handler = RemoveUnusedResourcesEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Release only records a timestamp here. The resource stays stored and retrievable until
    /// RemoveUnusedResources destroys it, oldest release first.
    /// </summary>
    public class TimestampCache<T> : IResourceCache<T> where T : class
    {
        private static ILogger Log = LoggerFactory.GetLogger(string.Format("IResourceLoader<{0}>", typeof(T).Name));
        private Action<string, T> removeResourceAction;
        private Dictionary<string, T> resources;
        /// <summary>
        /// Every key in this dictionary is also a key of resources. The value is the time the id
        /// was released.
        /// </summary>
        private Dictionary<string, DateTime> unusedResources;

        public TimestampCache(Action<string, T> removeResourceAction)
        {
            this.removeResourceAction = removeResourceAction;
            this.resources = new Dictionary<string, T>();
            this.unusedResources = new Dictionary<string, DateTime>();
        }

        public int Priority { get; set; }

        public int UnusedResourcesCount
        {
            get { return unusedResources.Count; }
        }

        public void RemoveUnusedResources(int maxReleaseCount)
        {
            var unusedResourcesList = unusedResources.ToList();
            // Sorting by release time ascending puts the oldest first. For example, with ids
            // released at times t1 < t3 < t2 and a maximum of 2, the ids released at t1 and t2 are
            // destroyed and the one at t3 stays.
            unusedResourcesList.Sort((x, y) => x.Value.CompareTo(y.Value));
            int removeCount = Math.Min(unusedResourcesList.Count, maxReleaseCount);
            for (int i = 0; i < removeCount; i++)
            {
                string id = unusedResourcesList[i].Key;
                unusedResources.Remove(id);
                // The destroy callback is called before the entry is removed from resources, so it
                // receives the stored value.
                removeResourceAction(id, resources[id]);
                resources.Remove(id);
            }
        }

        public bool HasResource(string id)
        {
            return resources.ContainsKey(id);
        }

        public T GetResource(string id)
        {
            T value;
            if (resources.TryGetValue(id, out value))
            {
                // A lookup revives a released resource by clearing its unused mark, so the next
                // sweep will not destroy it.
                unusedResources.Remove(id);
                return value;
            }

            return null;
        }

        public void AddResource(string id, T resource)
        {
            resources.Add(id, resource);
            // Dictionary.Add throws on a duplicate id. When the add succeeds, the id is also
            // cleared from the unused set.
            unusedResources.Remove(id);
        }

        public void ReleaseResource(string id)
        {
            // A second release keeps the original timestamp, so the resource does not move later
            // in the destroy order; an id that is not stored (never added or already destroyed)
            // is not marked.
            if (unusedResources.ContainsKey(id) || !resources.ContainsKey(id))
            {
                Log.ErrorFormat("The resource with the id '{0}' is already released.", id);
                return;
            }

            // The timestamp is DateTime.Now, the local clock, and it serves only to order
            // destruction.
            unusedResources.Add(id, DateTime.Now);
        }

        public ICollection<string> GetResources()
        {
            return resources.Keys;
        }
    }
}
