using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Networking;
using Lorsavo.LorveVio.Core.UI.VideoPlayer;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.Utils;
using Lorsavo.LorveVio.Core.Logger;
using ILogger = Lorsavo.LorveVio.Core.Logger.ILogger;
using LoggerFactory = Lorsavo.LorveVio.Core.Logger.LoggerFactory;
using StreamExtensions = Lorsavo.LorveVio.Core.Utils.Extensions.StreamExtensions;

namespace Lorsavo.LorveVio.Core.Repository
{
  // Handle loading and caching of the different types of resources
  public class FileRepository<TUrlAndPathBuilder> : IRepository where TUrlAndPathBuilder : IAnyBuilder
  {
    private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();

    private TUrlAndPathBuilder urlAndPathBuilder;

    private ResourceCache<IPromise<string>> textPromiseCache;
    private ResourceCache<IPromise<Texture>> texturePromiseCache;
    private ResourceCache<IPromise<Sprite>> spritePromiseCache;
    private ResourceCache<IPromise<Video>> videoPromiseCache;
    private ResourceCache<IPromise<AssetBundleResource>> assetBundlePromiseCache;

    private ResourceCache<string> textCache;
    private ResourceCache<Texture> textureCache;
    private ResourceCache<Sprite> spriteCache;
    private ResourceCache<Video> videoCache;
    private ResourceCache<AssetBundleResource> assetBundleCache;

    private IUnityProvider unityProvider;

    private LoaderFactory<string> textLoaderFactory;
    private LoaderFactory<Texture> textureLoaderFactory;
    private LoaderFactory<Sprite> spriteLoaderFactory;
    private LoaderFactory<Video> videoLoaderFactory;
    private LoaderFactory<AssetBundleResource> assetBundleLoaderFactory;

    private ResourceIdFilter resourceIdFilter;

    private ZipResourceReader zipResourceReader;

    public FileRepository(IUnityProvider unityProvider, TUrlAndPathBuilder urlAndPathBuilder)
    {
      this.unityProvider = unityProvider;
      this.urlAndPathBuilder = urlAndPathBuilder;

      textPromiseCache = new ResourceCache<IPromise<string>>();
      texturePromiseCache = new ResourceCache<IPromise<Texture>>(IsResourceValid);
      spritePromiseCache = new ResourceCache<IPromise<Sprite>>(IsResourceValid); 
      videoPromiseCache = new ResourceCache<IPromise<Video>>(IsResourceValid);

      assetBundlePromiseCache = new ResourceCache<IPromise<AssetBundleResource>>(IsResourceValid);

      textCache = new ResourceCache<string>();
      textureCache = new ResourceCache<Texture>(IsResourceValid);
      spriteCache = new ResourceCache<Sprite>(IsResourceValid);
      videoCache = new ResourceCache<Video>(IsResourceValid);

      assetBundleCache = new ResourceCache<AssetBundleResource>(IsResourceValid);

      zipResourceReader = new ZipResourceReader(this);
    }

    public override string ToString()
    {
      return string.Format("[FileRepository: urlAndPathBuilder={0}]",
          urlAndPathBuilder);
    }

    public void SetResourceIdFilter(ResourceIdFilter resourceIdFilter) {
      this.resourceIdFilter = resourceIdFilter;
    }

    // indicates whether repository can save resources
    public bool CanSaveResources { 
      get { 
        IPathBuilder pathBuilder = urlAndPathBuilder as IPathBuilder;
        return pathBuilder != null && pathBuilder.HasWriteAccess;
      }
    }

    // Path root of the repository, return <c>null</c> if it is remote
    public string RootPath {
      get {
        IPathBuilder pathBuilder = urlAndPathBuilder as IPathBuilder;
        return pathBuilder == null ? null : pathBuilder.RepositoryRoot;
      }
    }

    // Gets the file path and ensure it exists
    // @param resourceId
    public string GetFilePath(string resourceId, bool ensureExists, ResourceType resourceType) {
      IPathBuilder pathBuilder = urlAndPathBuilder as IPathBuilder;
      if (pathBuilder != null) {
        string filePath = pathBuilder.GetFilePath(GetResourceFile(resourceId, resourceType));
        if (ensureExists) {
          return pathBuilder.FileExists(filePath) ? filePath : null;
        } else {
          return filePath;
        }
      } else {
        return null;
      }
    }

    // Loads the text asynchronously with the given resource id and uses cache
    // @param resourceId the resource id
    // @param forceReload whether to force loading the resource even when
    // the resource was already loaded
    public IPromise<string> LoadText(string resourceId, bool forceReload, bool useCaching)
    {
      if (ZipResourceReader.IsZipResource(resourceId)) {
        return LoadZippedResource(resourceId, ResourceType.Text, textPromiseCache, textCache, forceReload, useCaching,
            zipResourceReader.LoadText);
      } else {
        return Load(resourceId, ResourceType.Text, textPromiseCache, textCache, forceReload, useCaching, textLoaderFactory);
      }
    }

    // Loads the texture asynchronously with the given resource id and uses cache
    // @param resourceId the resource id
    // @param forceReload whether to force loading the resource even when
    // the resource was already loaded
    public IPromise<Texture> LoadTexture(string resourceId, bool forceReload, bool useCaching)
    {
      if (ZipResourceReader.IsZipResource(resourceId)) {
        return LoadZippedResource(resourceId, ResourceType.Texture, texturePromiseCache, textureCache, forceReload, useCaching,
            zipResourceReader.LoadTexture);
      } else {
        return Load(resourceId, ResourceType.Texture, texturePromiseCache, textureCache, forceReload, useCaching, textureLoaderFactory);
      }
    }

    // Loads the sprite asynchronously with the given resource id and uses cache
    // @param resourceId the resource id
    // @param forceReload whether to force loading the resource even when
    // the resource was already loaded
    public IPromise<Sprite> LoadSprite(string resourceId, bool forceReload, bool useCaching)
    {
      if (ZipResourceReader.IsZipResource(resourceId)) {
        return LoadZippedResource(resourceId, ResourceType.Sprite, spritePromiseCache, spriteCache, forceReload, useCaching,
            zipResourceReader.LoadSprite);
      } else {
        return Load(resourceId, ResourceType.Sprite, spritePromiseCache, spriteCache, forceReload, useCaching, spriteLoaderFactory);
      }
    }

    // Loads the video asynchronously with the given resource id and uses cache
    // @param resourceId the resource id
    // @param forceReload whether to force loading the resource even when
    // the resource was already loaded
    public IPromise<Video> LoadVideo(string resourceId, bool forceReload, bool useCaching)
    {
      return Load(resourceId, ResourceType.Video, videoPromiseCache, videoCache, forceReload, useCaching, videoLoaderFactory);
    }

    // Loads the asset bundle asynchronously with the given resource id and uses cache
    // @param resourceId the resource id
    // @param forceReload whether to force loading the resource even when
    // the resource was already loaded
    public IPromise<AssetBundleResource> LoadAssetBundle(string resourceId, bool forceReload, bool useCaching)
    {
      return Load(resourceId, ResourceType.AssetBundle, assetBundlePromiseCache, assetBundleCache,
          forceReload, useCaching, assetBundleLoaderFactory);
    }

    // Gets a FileSystemObject representation of the file structure at the given path
    // If the path is not a directory, returns null
    public FileSystemObject GetFileSystemObject(
        string path, bool recursive = false, string searchRegex = null)
    {
      IPathBuilder pathBuilder = urlAndPathBuilder as IPathBuilder;
      if (pathBuilder == null) {
        return null;
      }

      string normalRootPath = pathBuilder.GetFilePath(path);
      if (!pathBuilder.DirectoryExists(normalRootPath)) {
        return null;
      }

      FileSystemObject rootDirectory = new FileSystemObject(
          normalRootPath,
          pathBuilder.GetResourceId(normalRootPath),
          FileSystemObject.FileSystemType.Directory,
          null);

      Regex regex = null;
      if (searchRegex != null) {
        regex = new Regex(searchRegex);
      }
      CreateFileSystemObjects(rootDirectory, recursive, pathBuilder, regex);

      return rootDirectory;
    }

    public IList<string> GetResourceList(string resourcePath, string extensionFilter) 
    {
      IPathBuilder pathBuilder = urlAndPathBuilder as IPathBuilder;
      if (pathBuilder == null) {
        return null;
      }

      string normalPath = pathBuilder.GetFilePath(resourcePath);
      if (!Directory.Exists(normalPath)) {
        return null;
      }

      List<string> resourceList = new List<string>();
      int rootPathLength = pathBuilder.RepositoryRoot.Length + 1;
      foreach (string resource in Directory.GetFiles(normalPath, extensionFilter)) {
        resourceList.Add(resource.Substring(rootPathLength).EnsureForwardSeparator());
      }

      return resourceList;
    }

    public IPromise<List<FileUtils.FileStatEntry>> GetResourceListAsync(string resourcePath, bool recursive) 
    {
      return Promise<List<FileUtils.FileStatEntry>>.Create((ResolveDelegate<List<FileUtils.FileStatEntry>> resolved, RejectDelegate rejected) => {

        var downloadThread = new Thread(() => {
          if (IsRemote) {
            IUrlBuilder urlBuilder = urlAndPathBuilder as IUrlBuilder;

            List<FileUtils.FileStatEntry> fileStatList = null;
            bool listed;
            if (recursive) {
              listed = WebDAVUtils.WebDAVFileListRecursive(new System.Uri(urlBuilder.GetUrl(resourcePath)), ref fileStatList);
            }
            else {
              listed = WebDAVUtils.WebDAVFileList(new System.Uri(urlBuilder.GetUrl(resourcePath)), ref fileStatList);
            }
            if (listed) {
              resolved(fileStatList);
            } else {
              rejected(new ResourceException("Can not list the remote folder: " + resourcePath));
            }
          }
          else {
            IPathBuilder pathBuilder = urlAndPathBuilder as IPathBuilder;
            if (pathBuilder == null) {
              rejected(new ResourceException("Can not list the folder of a repository without local paths: " + resourcePath));
              return;
            }

            string normalPath = pathBuilder.GetFilePath(resourcePath);
            if (!Directory.Exists(normalPath)) {
              rejected(new ResourceException("Directory does not exist: " + normalPath));
              return;
            }

            List<FileUtils.FileStatEntry> fileStatList = FileUtils.GetFileStatListLocal(normalPath, recursive);
            resolved(fileStatList);
          }
        });

        downloadThread.Start();
      });
    }

    public Stream LoadStream(string resourceId, ResourceType resourceType)
    {
      if (ZipResourceReader.IsZipResource(resourceId)) {
        return zipResourceReader.LoadStream(resourceId);
      }
      return LoadStreamDefault(resourceId, resourceType);
    }

    public IPromise<Stream> LoadStreamAsync(string resourceId, ResourceType resourceType)
    {
      if (ZipResourceReader.IsZipResource(resourceId)) {
        Stream stream = zipResourceReader.LoadStream(resourceId);
        return stream != null ? Promise.Resolved(stream)
            : Promise.Rejected<Stream>(new ResourceException(String.Format("Can not find zipped resource with the id '{0}'", resourceId)));
      }
      return LoadStreamDefaultAsync(resourceId, resourceType);
    }

    public void SaveStream(string resourceId, Stream stream) {
      zipResourceReader.CloseZipFile();

      if (!CanSaveResources) {
        return;
      }

      Log.Info("Save resource to stream: " + resourceId);

      IPathBuilder pathBuilder = urlAndPathBuilder as IPathBuilder;
      string filePath = pathBuilder.GetFilePath(resourceId);
      //create parent dir if it is not existing
      Directory.CreateDirectory(Path.GetDirectoryName(filePath));
      using (Stream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
      {
        StreamExtensions.CopyTo(stream, fileStream);
      }
      Log.Info("Successfully save the resource to stream: " + resourceId);
    }

    public delegate Action<ResolveDelegate<TResource>, RejectDelegate> LoaderFactory<TResource>(IUnityProvider unityProvider, string fileSubpath, TUrlAndPathBuilder builder);

    // Registers the text loader
    internal void RegisterTextLoader(LoaderFactory<string> factory) {
      textLoaderFactory = factory;
    }

    // Registers the texture loader
    internal void RegisterTextureLoader(LoaderFactory<Texture> factory) {
      textureLoaderFactory = factory;
    }

    // Registers the sprite loader
    internal void RegisterSpriteLoader(LoaderFactory<Sprite> factory) {
      spriteLoaderFactory = factory;
    }

    // Registers the video loader
    internal void RegisterVideoLoader(LoaderFactory<Video> factory) {
      videoLoaderFactory = factory;
    }

    // Registers the asset bundle loader
    internal void RegisterAssetBundleLoader(LoaderFactory<AssetBundleResource> factory) {
      assetBundleLoaderFactory = factory;
    }

    // used internally to determine what loaders are compatible with this FileRepository instance.
    internal Type GetUrlAndPathBuilderType() {
        return urlAndPathBuilder.GetType();
    }

    private IPromise<TResource> Load<TResource>(string resourceId, ResourceType resourceType, 
        ResourceCache<IPromise<TResource>> promiseCache, ResourceCache<TResource> resourceCache, 
        bool forceReload, bool useCaching, LoaderFactory<TResource> loaderFactory) where TResource : class
    {
      // Get and test the cached promise for being true then return
      var promise = forceReload ? null : promiseCache.GetResource(resourceId);
      if (promise != null) {
        return promise;
      }

      // get the cached resource, and test the resource for being true, if yes - return
      TResource resource = forceReload ? null : resourceCache.GetResource(resourceId);
      if (resource != null) {
        return Promise<TResource>.Create((ResolveDelegate<TResource> resolve, RejectDelegate reject) => {
          resolve(resource);
        });
      }

      // test the availability of the loader, and throw an exception to the caller when the loader is not implemented
      if (loaderFactory == null) {
        ResourceException.Throw(String.Format(
              "Resource loader not registered for resource {0}, use <repository>.RegisterLoader.", resourceId));
      }

      // call the loaderFactory, which returns the loader action
      // call the Create to create promise
      promise = Promise<TResource>.Create(loaderFactory(unityProvider, GetResourceFile(resourceId, resourceType), urlAndPathBuilder));

      // the cache is used, and added the the promiseCache, and to when the result is created, to the resourceCache
      if (useCaching) {
        promise.Then((TResource r) => {
          resourceCache.AddResource(resourceId, r);
          return r;
        });
        promiseCache.AddResource(resourceId, promise);
      }

      // return the promise
      return promise;
    }

    private IPromise<TResource> LoadZippedResource<TResource>(string resourceId, ResourceType resourceType, 
        ResourceCache<IPromise<TResource>> promiseCache, ResourceCache<TResource> resourceCache, 
        bool forceReload, bool useCaching, Func<string, TResource> loaderResource) where TResource : class
    {
      // Get and test the cached promise for being true then return
      var promise = forceReload ? null : promiseCache.GetResource(resourceId);
      if (promise != null) {
        return promise;
      }

      // get the cached resource, and test the resource for being true, if yes - return
      TResource resource = forceReload ? null : resourceCache.GetResource(resourceId);
      if (resource != null) {
        return Promise<TResource>.Create((ResolveDelegate<TResource> resolve, RejectDelegate reject) => {
          resolve(resource);
        });
      }

      // test the availability of the loader, and throw an exception to the caller when the loader is not implemented
      if (loaderResource == null) {
        ResourceException.Throw(String.Format(
              "Resource loader not registered for resource {0}, use <repository>.RegisterLoader.", resourceId));
      }

      // call the loaderFactory
      resource = loaderResource(resourceId);
      if (resource != null) {
        promise = Promise.Resolved(resource);
      } else {
        promise = Promise.Rejected<TResource>(new ResourceException(String.Format("Can not find zipped resource with the id '{0}'", resourceId)));
      }

      // the cache is used, and added the the promiseCache, and to when the result is created, to the resourceCache
      if (useCaching) {
        promise.Then((TResource r) => {
          resourceCache.AddResource(resourceId, r);
          return r;
        });
        promiseCache.AddResource(resourceId, promise);
      }

      // return the promise
      return promise;
    }

    private string FilterResourceId(String resourceId, ResourceType resourceType)
    {
      if (resourceIdFilter != null)
      {
        return resourceIdFilter.Process(resourceId, resourceType);
      }
      return resourceId;
    }

    private string GetResourceFile(String resourceId, ResourceType resourceType)
    {
      return FilterResourceId(resourceId, resourceType);
    }

    private bool IsResourceValid(IPromise<Texture> texturePromise)
    {
      bool valid = texturePromise.IsDone && !texturePromise.HasError;
      if (valid && !texturePromise.Data)
      {
        // When promised texture has been destroyed, we return false for validity            
        return false;
      }
      return true;
    }

    private bool IsResourceValid(IPromise<Sprite> spritePromise)
    {
      bool valid = spritePromise.IsDone && !spritePromise.HasError;
      if (valid && !spritePromise.Data)
      {
        // When promised sprite has been destroyed, we return false for validity            
        return false;
      }
      return true;
    }

    private bool IsResourceValid(IPromise<Video> videoPromise)
    {
      return true;
    }

    private bool IsResourceValid(IPromise<AssetBundleResource> assetBundlePromise)
    {
      bool valid = assetBundlePromise.IsDone && !assetBundlePromise.HasError;
      if (valid && !IsResourceValid(assetBundlePromise.Data))
      {
        // When promised asset bundle has been unloaded, we return false for validity            
        return false;
      }
      return true;
    }

    private bool IsResourceValid(Texture texture) { return texture; }
    private bool IsResourceValid(Sprite sprite) { return sprite; }
    private bool IsResourceValid(Video video) { return true; }
    private bool IsResourceValid(AssetBundleResource assetBundle) { return !assetBundle.IsDisposed; }

    public Stream LoadStreamDefault(string resourceId, ResourceType resourceType)
    {
      JarUrlBuilder jarBuilder = urlAndPathBuilder as JarUrlBuilder;
      if (jarBuilder != null) {
        String filePath = jarBuilder.GetFilePath(resourceId);
        if (!jarBuilder.FileExists(filePath)) {
          return null;
        }

        String fileUrl = jarBuilder.GetUrl(resourceId);
        // use WWW in blocking mode. The synchronous version can not be used due to iOS issues in Unity 4.6.3p1 + IL2CPP.
        return LoadStreamFromWWWSync(fileUrl);
      }
      else {
        IPathBuilder pathBuilder = urlAndPathBuilder as IPathBuilder;
        if (pathBuilder == null) {
          return null;
        }

        String filePath = pathBuilder.GetFilePath(resourceId);
        if (!pathBuilder.FileExists(filePath)) {
          return null;
        }

        return new FileStream(filePath, FileMode.Open, FileAccess.Read);
      }
    }

    public IPromise<Stream> LoadStreamDefaultAsync(string resourceId, ResourceType resourceType)
    {
      return Promise<Stream>.Create((ResolveDelegate<Stream> resolve, RejectDelegate reject) => {
        unityProvider.StartCoroutine(LoadStreamDefaultAsyncCoroutine(resourceId, resourceType, resolve, reject));
      });
    }

    private IEnumerator LoadStreamDefaultAsyncCoroutine(String resourceId, ResourceType resourceType, ResolveDelegate<Stream> resolve, RejectDelegate reject)
    {
      IUrlBuilder urlBuilder = urlAndPathBuilder as IUrlBuilder;
      string fileUrl = urlBuilder != null ? urlBuilder.GetUrl(resourceId) : string.Empty;

      JarUrlBuilder jarBuilder = urlAndPathBuilder as JarUrlBuilder;
      if (jarBuilder != null) {
        String filePath = jarBuilder.GetFilePath(resourceId);
        if (!jarBuilder.FileExists(filePath)) {
          reject(new Exception("file does not exist"));
          yield break;
        }

        fileUrl = jarBuilder.GetUrl(resourceId);
      }

      var wwwLoader = new WWW(fileUrl);
      yield return wwwLoader;

      if (!string.IsNullOrEmpty(wwwLoader.error)) {
        reject(new Exception(wwwLoader.error));
        yield break;
      }

      resolve(new MemoryStream(wwwLoader.bytes));
    }

    private void CreateFileSystemObjects(
        FileSystemObject parent, bool recursive, IPathBuilder pathBuilder, Regex regex = null)
    {
      string[] thisFolderContent;

      JarUrlBuilder jarBuilder = pathBuilder as JarUrlBuilder;
      if (jarBuilder != null) {
        thisFolderContent = jarBuilder.ListDirectoryContent(parent.Path);
      } else {
        List<string> directoryList = new List<string>(Directory.GetDirectories(parent.Path));
        List<string> fileList = new List<string>(Directory.GetFiles(parent.Path));

        thisFolderContent = new string[directoryList.Count + fileList.Count];
        directoryList.CopyTo(thisFolderContent);
        fileList.CopyTo(thisFolderContent, directoryList.Count);
      }

      foreach (string entry in thisFolderContent) {
        string forwardSeparatorEntry = entry.EnsureForwardSeparator();
        if (regex != null && !regex.IsMatch(Path.GetFileName(forwardSeparatorEntry))) {
          // Regular expression defined, but entry is not a match.
          continue;
        }

        FileSystemObject.FileSystemType type;
        if (pathBuilder.DirectoryExists(forwardSeparatorEntry)) {
          type = FileSystemObject.FileSystemType.Directory;
        } else {
          type = FileSystemObject.FileSystemType.File;
        }

        FileSystemObject child = new FileSystemObject(
            forwardSeparatorEntry, pathBuilder.GetResourceId(forwardSeparatorEntry), type, parent);
        if (parent != null) {
          parent.AddChild(child);
        }

        if (type == FileSystemObject.FileSystemType.Directory) {
          if (recursive) {
            CreateFileSystemObjects(child, recursive, pathBuilder, regex);
          }
        }
      }
    }

    private Stream LoadStreamFromWWWSync(String fileUrl)
    {
      WWW wwwLoader = new WWW(fileUrl);

      while (!wwwLoader.isDone) {
        Thread.Sleep(100);
      }

      if (!String.IsNullOrEmpty(wwwLoader.error)) {
        return null;
      }

      return new MemoryStream(wwwLoader.bytes);
    }

    public void DeleteResource(string resourceId)
    {
      IPathBuilder builder = urlAndPathBuilder as IPathBuilder;
      if (builder == null) {
        return;
      }

      string filePath = builder.GetFilePath(resourceId);
      if (!builder.FileExists(filePath)) {
        return;
      }

      File.Delete(filePath);
    }

    // Whether this repository is remote or not
    public bool IsRemote { 
      get  {
        // a builder that also gives local paths (LocalUrlBuilder, JarUrlBuilder) is not remote
        IUrlBuilder builder = urlAndPathBuilder as IUrlBuilder;
        return builder != null && !(urlAndPathBuilder is IPathBuilder);
      }
    }
  }
}
