/*
 * Wraps an IRepository and, for the resource types it is configured with, redirects lookups
 * through a list of id mappers tried in order. Typed load calls feed the wrapped repository's
 * matching load method into one generic path. Zip resources bypass mapping, unconfigured types go
 * straight through, and configured types build a chain of promises in which each failed load
 * recovers by loading the next mapped id. GetFilePath and LoadStream try the mapped ids
 * synchronously instead. The remaining members pass through unchanged.
 */
using Lorsavo.LorveVio.Core.UI.VideoPlayer;
using System.Collections.Generic;
using System.IO;

namespace Lorsavo.LorveVio.Core.Repository
{
    /// <summary>
    /// Resource selector which uses a resource mapping with resource types to redirect
    /// resource ids if the resource type matches by prefixing the resource id with a path which contains
    /// unity build time assets and models.
    ///
    /// The response of the resource mapping is used to find the actual resource via
    /// the wrapped repository. If no corresponding resource was provided for a resource type
    /// than the repository is used as fallback.
    /// </summary>
    public class ResourceSelector : IRepository
    {
        private IRepository repository;
        private ResourceType resourceTypes;
        /// <summary>
        /// Each mapper receives the original resource id, not the output of the previous mapper.
        /// The list order is the fallback order.
        /// </summary>
        private List<System.Func<string, string>> resourceMappers;

        /// <summary>
        /// Creates a resource selector wrapping given repository.
        /// </summary>
        /// <param name="repository">Repository to wrap.</param>
        /// <param name="resourceTypes">Types which should be mapped.</param>
        /// <param name="resourceMappers">Mapping list of resources for each resource type.</param>
        public ResourceSelector(IRepository repository, ResourceType resourceTypes,
            List<System.Func<string, string>> resourceMappers)
        {
            this.repository = repository;
            this.resourceTypes = resourceTypes;
            this.resourceMappers = resourceMappers;
        }

        /// <summary>
        /// This returns the stored list itself, so mappers added to it later take part in
        /// subsequent lookups.
        /// </summary>
        public List<System.Func<string, string>> ResourceMappers
        {
            get { return resourceMappers; }
        }

        #region IRepository Members

        public bool CanSaveResources { get { return repository.CanSaveResources; } }

        public string RootPath { get { return repository.RootPath; } }

        /// <summary>
        /// Gets the file path to display or save an asset.
        /// </summary>
        /// <param name="resourceId">The resource id.</param>
        /// <param name="ensureExists">if set to <c>true</c> parent directories will be created.</param>
        /// <param name="resourceType">Type of the resource to select a resource path by a previously defined mapping.</param>
        /// <returns>The file path.</returns>
        public string GetFilePath(string resourceId, bool ensureExists, ResourceType resourceType)
        {
            // When HasFlag reports resourceType among the configured types, only mapped ids are
            // tried here. Unlike LoadStream, this branch never falls back to the unmapped id, and
            // with no mappers it returns null.
            if (ResourceTypeExtension.HasFlag(resourceTypes, resourceType))
            {
                string resource = null;
                foreach (var mapper in resourceMappers)
                {
                    // The first mapper that yields a non-empty path wins. Otherwise the result of
                    // the last mapper tried is returned.
                    resource = repository.GetFilePath(mapper(resourceId), ensureExists, resourceType);
                    if (!string.IsNullOrEmpty(resource))
                    {
                        break;
                    }
                }

                return resource;
            }

            return repository.GetFilePath(resourceId, ensureExists, resourceType);
        }

        /// <summary>
        /// Returns a promise containing the text of an asset.
        /// </summary>
        /// <param name="resourceId">The resource id.</param>
        /// <param name="forceReload">if set to <c>true</c> the resource will be reloaded.</param>
        /// <param name="useCaching">if set to <c>true</c> the resource will be cached.</param>
        public Core.Async.IPromise<string> LoadText(string resourceId, bool forceReload, bool useCaching)
        {
            // The wrapped repository's load method is passed as the loader, so every typed load
            // shares the same zip and mapping logic.
            return LoadResource(resourceId, ResourceType.Text, forceReload, useCaching, repository.LoadText);
        }

        /// <summary>
        /// Returns a promise containing the texture of an asset.
        /// </summary>
        /// <param name="resourceId">The resource id.</param>
        /// <param name="forceReload">if set to <c>true</c> the resource will be reloaded.</param>
        /// <param name="useCaching">if set to <c>true</c> the resource will be cached.</param>
        public Core.Async.IPromise<UnityEngine.Texture> LoadTexture(string resourceId, bool forceReload, bool useCaching)
        {
            return LoadResource(resourceId, ResourceType.Texture, forceReload, useCaching, repository.LoadTexture);
        }

        /// <summary>
        /// Returns a promise containing the sprite of an asset.
        /// </summary>
        /// <param name="resourceId">The resource id.</param>
        /// <param name="forceReload">if set to <c>true</c> the resource will be reloaded.</param>
        /// <param name="useCaching">if set to <c>true</c> the resource will be cached.</param>
        public Core.Async.IPromise<UnityEngine.Sprite> LoadSprite(string resourceId, bool forceReload, bool useCaching)
        {
            return LoadResource(resourceId, ResourceType.Sprite, forceReload, useCaching, repository.LoadSprite);
        }

        /// <summary>
        /// Returns a promise containing the video of an asset.
        /// </summary>
        /// <param name="resourceId">The resource id.</param>
        /// <param name="forceReload">if set to <c>true</c> the resource will be reloaded.</param>
        /// <param name="useCaching">if set to <c>true</c> the resource will be cached.</param>
        public Core.Async.IPromise<Video> LoadVideo(string resourceId, bool forceReload, bool useCaching)
        {
            return LoadResource(resourceId, ResourceType.Video, forceReload, useCaching, repository.LoadVideo);
        }

        /// <summary>
        /// Returns a promise containing the asset bundle of an asset.
        /// </summary>
        /// <param name="resourceId">The resource id.</param>
        /// <param name="forceReload">if set to <c>true</c> the resource will be reloaded.</param>
        /// <param name="useCaching">if set to <c>true</c> the resource will be cached.</param>
        public Core.Async.IPromise<AssetBundleResource> LoadAssetBundle(string resourceId, bool forceReload,
            bool useCaching)
        {
            return LoadResource(resourceId, ResourceType.AssetBundle, forceReload, useCaching,
                repository.LoadAssetBundle);
        }

        /// <summary>
        /// Returns the file or folder information of the current platform for the specified path.
        /// </summary>
        /// <param name="path">File or folder path.</param>
        /// <param name="recursive">Recursively fetch the folder content.</param>
        /// <param name="searchRegex">Search regex to filter the fetched file names.</param>
        public FileSystemObject GetFileSystemObject(string path, bool recursive = false, string searchRegex = null)
        {
            return repository.GetFileSystemObject(path, recursive, searchRegex);
        }

        public IList<string> GetResourceList(string resourcePath, string extensionFilter)
        {
            return repository.GetResourceList(resourcePath, extensionFilter);
        }

        public Core.Async.IPromise<List<Utils.FileUtils.FileStatEntry>> GetResourceListAsync(string resourcePath,
            bool recursive)
        {
            return repository.GetResourceListAsync(resourcePath, recursive);
        }

        /// <summary>
        /// Returns a readable stream of a resource.
        /// </summary>
        /// <param name="resourceId">The resource id.</param>
        /// <param name="resourceType">Type of the resource to select a resource path by a previously defined mapping.</param>
        /// <returns>The resource input stream.</returns>
        public Stream LoadStream(string resourceId, ResourceType resourceType)
        {
            // Zip resources are loaded with the id unchanged, whatever their type.
            if (ZipResourceReader.IsZipResource(resourceId))
            {
                return repository.LoadStream(resourceId, resourceType);
            }

            if (ResourceTypeExtension.HasFlag(resourceTypes, resourceType))
            {
                foreach (var mapper in resourceMappers)
                {
                    // A null stream means the mapped id was not found, so the next mapper is
                    // tried.
                    var resource = repository.LoadStream(mapper(resourceId), resourceType);
                    if (resource != null)
                    {
                        return resource;
                    }
                }
            }

            // This line serves unconfigured types, and configured types when every mapped id
            // returned null.
            return repository.LoadStream(resourceId, resourceType);
        }

        public Core.Async.IPromise<Stream> LoadStreamAsync(string resourceId, ResourceType resourceType)
        {
            // The asynchronous stream load applies no mapping.
            return repository.LoadStreamAsync(resourceId, resourceType);
        }

        public void SaveStream(string resourceId, Stream stream)
        {
            repository.SaveStream(resourceId, stream);
        }

        /// <summary>
        /// The loader matches the repository load signature (id, forceReload, useCaching). The same
        /// three arguments are forwarded for every mapped id.
        /// </summary>
        private Core.Async.IPromise<TResource> LoadResource<TResource>(string resourceId, ResourceType resourceType,
            bool forceReload, bool useCaching,
            System.Func<string, bool, bool, Core.Async.IPromise<TResource>> loader)
        {
            // The zip check comes before the type check, so zip ids are never mapped even when
            // their type is configured.
            if (ZipResourceReader.IsZipResource(resourceId))
            {
                return loader(resourceId, forceReload, useCaching);
            }

            if (ResourceTypeExtension.HasFlag(resourceTypes, resourceType))
            {
                return LoadResourceWithMapping(resourceId, forceReload, useCaching, loader);
            }

            return loader(resourceId, forceReload, useCaching);
        }

        private Core.Async.IPromise<TResource> LoadResourceWithMapping<TResource>(string resourceId, bool forceReload,
            bool useCaching,
            System.Func<string, bool, bool, Core.Async.IPromise<TResource>> loader)
        {
            Core.Async.IPromise<TResource> resourcePromise = null;

            foreach (var mapper in resourceMappers)
            {
                // This local is declared inside the loop body, so each recovery lambda captures
                // its own mapped id rather than the last one.
                var mappedResourceId = mapper(resourceId);

                if (resourcePromise == null)
                {
                    resourcePromise = loader(mappedResourceId, forceReload, useCaching);
                }
                else
                {
                    // The recovery lambda runs with the previous error, loading the next mapped id
                    // on the failure path. With mappers m1 and m2, a rejected load of m1(id) falls
                    // back to loading m2(id).
                    resourcePromise = resourcePromise.RecoverP(e => loader(mappedResourceId, forceReload, useCaching));
                }

                // Chaining stops early only when the load has already succeeded synchronously. A
                // promise that is still pending keeps collecting the remaining mappers as
                // fallbacks.
                if (resourcePromise.IsDone && !resourcePromise.HasError)
                {
                    break;
                }
            }

            // The chain ends with the last mapper, so the unmapped id is never tried here. With an
            // empty mapper list, the returned promise is null.
            return resourcePromise;
        }

        #endregion

        /// <summary>
        /// Deletes the specified resource.
        /// </summary>
        /// <param name="resourceID">The resource identifier.</param>
        public void DeleteResource(string resourceID)
        {
            // Deletion uses the id as given, without mapping.
            repository.DeleteResource(resourceID);
        }

        /// <summary>
        /// Gets a value indicating if the resources are located on a remote server.
        /// </summary>
        /// <value>
        /// <c>true</c> if remote; otherwise, <c>false</c>.
        /// </value>
        public bool IsRemote { get { return repository.IsRemote; } }
    }
}
