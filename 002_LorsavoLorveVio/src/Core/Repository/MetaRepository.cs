/*
 * Presents an ordered list of sub-repositories as a single IRepository. Each lookup or load passes
 * the resource id once through an optional ResourceIdFilter. The sub-repositories are then tried
 * in registration order, and the first non-null or successful result wins. Asynchronous loads
 * chain later repositories as fallbacks and gather every error into one final rejection. Saves and
 * deletes go to every sub-repository, and the capability properties report true if any
 * sub-repository qualifies.
 */
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.UI.VideoPlayer;
using Lorsavo.LorveVio.Core.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace Lorsavo.LorveVio.Core.Repository
{
    public class MetaRepository : IRepository
    {
        static readonly ILogger Log = LoggerFactory.GetLoggerForClass();
        
        /// <summary>
        /// The order of this list is the lookup priority: earlier entries are consulted first and
        /// can shadow later ones.
        /// </summary>
        private List<IRepository> subrepositories = new List<IRepository>();
        /// <summary>
        /// Stays null until SetResourceIdFilter is called; while null, ids are passed to
        /// sub-repositories unchanged.
        /// </summary>
        private ResourceIdFilter resourceIdFilter;

        public override string ToString()
        {
            List<string> subrepoStrings = new List<string>();
            foreach (var repository in subrepositories)
            {
                subrepoStrings.Add(repository.ToString());
            }
            return string.Format("[MetaRepository: subrepositories={0}]", String.Join(",", subrepoStrings.ToArray()));
        }

        /// <summary>
        /// Register the specified repository.
        /// </summary>
        /// <param name="repository">IRepository.</param>
        public void Register(IRepository repository, bool addFirst = false)
        {
            // With addFirst the repository goes to index 0 and gets the highest priority;
            // otherwise it is appended and consulted last.
            subrepositories.Insert(addFirst ? 0 : subrepositories.Count, repository);
        }

        public void SetResourceIdFilter(ResourceIdFilter resourceIdFilter)
        {
            this.resourceIdFilter = resourceIdFilter;
        }

        /// <summary>
        /// True as soon as any sub-repository can save; false when none can or none are registered.
        /// </summary>
        public bool CanSaveResources
        {
            get
            {
                foreach (var repo in subrepositories)
                {
                    if (repo.CanSaveResources)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the first non-null root among the sub-repositories, or null when the list is
        /// empty or none has a root.
        /// </summary>
        public string RootPath
        {
            get
            {
                foreach (var repo in subrepositories)
                {
                    if (repo.RootPath != null)
                    {
                        return repo.RootPath;
                    }
                }
                return null;
            }
        }

        #region IRepository implementation

        /// <summary>
        /// Delegates to QueryRepositories, so the id is filtered once and the first non-null path
        /// is returned.
        /// </summary>
        public string GetFilePath(string resourceId, bool ensureExists, ResourceType resourceType)
        {
            return QueryRepositories(resourceId, resourceType, delegate(IRepository repository, string resId)
            {
                return repository.GetFilePath(resId, ensureExists, resourceType);
            });
        }

        public IPromise<string> LoadText(string resourceId, bool forceReload, bool useCaching)
        {
            return LoadResourceAsync(resourceId, ResourceType.Text, (repository, resId) => repository.LoadText(resId, forceReload, useCaching));
        }

        public IPromise<UnityEngine.Texture> LoadTexture(string resourceId, bool forceReload, bool useCaching)
        {
            return LoadResourceAsync(resourceId, ResourceType.Texture, (repository, resId) => repository.LoadTexture(resId, forceReload, useCaching));
        }

        public IPromise<UnityEngine.Sprite> LoadSprite(string resourceId, bool forceReload, bool useCaching)
        {
            return LoadResourceAsync(resourceId, ResourceType.Sprite, (repository, resId) => repository.LoadSprite(resId, forceReload, useCaching));
        }

        public IPromise<Video> LoadVideo(string resourceId, bool forceReload, bool useCaching)
        {
            return LoadResourceAsync(resourceId, ResourceType.Video, (repository, resId) => repository.LoadVideo(resId, forceReload, useCaching));
        }

        public IPromise<AssetBundleResource> LoadAssetBundle(string resourceId, bool forceReload, bool useCaching)
        {
            return LoadResourceAsync(resourceId, ResourceType.AssetBundle, (repository, resId) => repository.LoadAssetBundle(resId, forceReload, useCaching));
        }

        /// <summary>
        /// The path is passed through as given, without the resource id filter, and the first
        /// non-null object is returned.
        /// </summary>
        public FileSystemObject GetFileSystemObject(String path, bool recursive = false, String searchRegex = null)
        {
            foreach (var repository in subrepositories)
            {
                var fi = repository.GetFileSystemObject(path, recursive, searchRegex);
                if (fi != null)
                {
                    return fi;
                }
            }
            return null;
        }

        /// <summary>
        /// Any non-null list ends the search, even an empty one, so later repositories are not
        /// asked once an earlier one answers.
        /// </summary>
        public IList<string> GetResourceList(string resourcePath, string extensionFilter)
        {
            foreach (var repository in subrepositories)
            {
                var resourceList = repository.GetResourceList(resourcePath, extensionFilter);
                if (resourceList != null)
                {
                    return resourceList;
                }
            }
            return null;
        }

        /// <summary>
        /// Does not consult the sub-repositories; the promise it returns is rejected with a null
        /// error.
        /// </summary>
        public IPromise<List<FileUtils.FileStatEntry>> GetResourceListAsync(string resourcePath, bool recursive)
        {
            return Promise<List<FileUtils.FileStatEntry>>.Create((resolved, failed) => failed(null));
        }

        /// <summary>
        /// The synchronous counterpart of LoadStreamAsync: the first sub-repository returning a
        /// non-null stream wins, otherwise the result is null.
        /// </summary>
        public Stream LoadStream(string resourceId, ResourceType resourceType)
        {
            string filteredResourceId = FilterResourceId(resourceId, resourceType);
            foreach (var repository in subrepositories)
            {
                var stream = repository.LoadStream(filteredResourceId, resourceType);
                if (stream != null)
                    return stream;
            }
            return null;
        }

        public IPromise<Stream> LoadStreamAsync(string resourceId, ResourceType resourceType)
        {
            return LoadResourceAsync(resourceId, resourceType, (repository, resId) => repository.LoadStreamAsync(resId, resourceType));
        }

        /// <summary>
        /// When the check passes, every sub-repository receives the same stream. This includes
        /// those whose CanSaveResources is false.
        /// </summary>
        public void SaveStream(string resourceId, Stream stream)
        {
            if (CanSaveResources == false)
            {
                Log.WarnFormat("Resource '{0}' not saved. Register a sub-repository that can save resources.", resourceId);
                return;
            }
            foreach (var repository in subrepositories)
            {
                repository.SaveStream(resourceId, stream);
            }
        }
        #endregion

        /// <summary>
        /// Synchronous first-match search: the class constraint allows null to mean "not found
        /// here", which moves the search on to the next repository.
        /// </summary>
        private TInfo QueryRepositories<TInfo>(string resourceId, ResourceType resourceType, Func<IRepository, string, TInfo> queryFunc) where TInfo : class
        {
            string filteredResourceId = FilterResourceId(resourceId, resourceType);
            foreach (var repository in subrepositories)
            {
                var info = queryFunc(repository, filteredResourceId);
                if (info != null)
                {
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds one promise that tries the sub-repositories in order. A promise already done with
        /// an error has its error recorded, and the next repository is tried at once. A promise
        /// already done without error is returned immediately. The first pending promise becomes
        /// the result, and each later repository is chained through RecoverP so its loader runs
        /// only if everything before it failed. For example, if A fails at once, B is pending and C
        /// follows, the result is B's promise recovering into C.
        /// </summary>
        private IPromise<TResource> LoadResourceAsync<TResource>(string resourceId, ResourceType resourceType, Func<IRepository, string, IPromise<TResource>> loader) where TResource : class
        {
            string filteredResourceId = FilterResourceId(resourceId, resourceType);
            var allErrors = new List<string>();
            IPromise<TResource> result = null;
            foreach (var repository in subrepositories)
            {
                var r = repository; // local variable that is captured by the closure
                if (result == null)
                {
                    var loadedPromise = loader(r, filteredResourceId);
                    if (loadedPromise.IsDone)
                    {
                        if (loadedPromise.HasError)
                        {
                            allErrors.Add(loadedPromise.Error.ToString());
                        }
                        else
                        {
                            return loadedPromise;
                        }
                    }
                    else
                    {
                        result = loadedPromise;
                    }
                }
                else
                {
                    result = result.RecoverP(e =>
                    {
                        allErrors.Add(e.ToString());
                        return loader(r, filteredResourceId);
                    });
                }
            }
            // No pending promise was produced, because every repository failed synchronously or
            // none is registered. A rejection with a null error lets the Catch below still build
            // the combined message.
            if (result == null)
            {
                result = Promise.Rejected<TResource>((Exception)null);
            }
            // The null check skips the placeholder error from the empty case. The thrown
            // PromiseRejectException names the original, unfiltered resource id and lists every
            // error collected from the sub-repositories.
            return result.Catch(e =>
            {
                if (e != null)
                {
                    allErrors.Add(e.ToString());
                }
                string msg = string.Format("Resource-file not found for resourceId {0}.\nErrors from subrepositories {1}", resourceId, String.Join("\n", allErrors.ToArray()));
                throw new PromiseRejectException(msg);
            });
        }

        /// <summary>
        /// Applied once per request, so all sub-repositories see the same transformed id.
        /// </summary>
        private string FilterResourceId(string resourceId, ResourceType resourceType)
        {
            if (resourceIdFilter != null)
            {
                return resourceIdFilter.Process(resourceId, resourceType);
            }
            else
            {
                return resourceId;
            }
        }

        /// <summary>
        /// Sent to every sub-repository without the id filter, unlike the load methods.
        /// </summary>
        public void DeleteResource(string resourceID)
        {
            foreach (var repo in subrepositories)
            {
                repo.DeleteResource(resourceID);
            }
        }

        /// <summary>
        /// True if at least one sub-repository is remote; false for an empty list.
        /// </summary>
        public bool IsRemote
        {
            get
            {
                foreach (var repo in subrepositories)
                {
                    if (repo.IsRemote == true)
                        return true;
                }
                return false;
            }
        }        
    }
}
