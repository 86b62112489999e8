/*
 * Declares the repository contract: typed loads return promises, while streams and listings come
 * both blocking and promise-based. Texture, sprite, video and asset bundle loads share the
 * forceReload and useCaching flags, defaulting to false and true. Text has its own pair,
 * persistInLocal and bypassLocal, also defaulting to false and true.
 */
using System.Collections.Generic;
using System.IO;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.UI.VideoPlayer;
using Lorsavo.LorveVio.Core.Utils;

namespace Lorsavo.LorveVio.Core.Repository
{
    /// <summary>
    /// A store of resources addressed by id: typed loads, streams and paths.
    /// The implementations name the two load flags forceReload and useCaching.
    /// </summary>
    public interface IRepository
    {
        bool CanSaveResources { get; }

        string RootPath { get; }

        bool IsRemote { get; }

        /// <summary>
        /// ensureExists defaults to true and resourceType to Any, the value with no flag bit set.
        /// </summary>
        string GetFilePath(string resourceId, bool ensureExists = true, ResourceType resourceType = ResourceType.Any);

        IPromise<string> LoadText(string resourceId, bool persistInLocal = false, bool bypassLocal = true);

        IPromise<UnityEngine.Texture> LoadTexture(string resourceId, bool forceReload = false, bool useCaching = true);

        IPromise<UnityEngine.Sprite> LoadSprite(string resourceId, bool forceReload = false, bool useCaching = true);

        IPromise<Video> LoadVideo(string resourceId, bool forceReload = false, bool useCaching = true);

        IPromise<AssetBundleResource> LoadAssetBundle(string resourceId, bool forceReload = false, bool useCaching = true);

        FileSystemObject GetFileSystemObject(string path, bool recursive = false, string searchRegex = null);

        IList<string> GetResourceList(string resourcePath, string extensionFilter);

        /// <summary>
        /// Unlike GetResourceList, the async listing takes a recursion flag instead of an extension
        /// filter and yields file stat entries rather than strings.
        /// </summary>
        IPromise<List<FileUtils.FileStatEntry>> GetResourceListAsync(string resourcePath, bool recursive);

        /// <summary>
        /// The stream loads give ResourceType no default, so callers that don't care about the type
        /// pass ResourceType.Any explicitly.
        /// </summary>
        Stream LoadStream(string resourceId, ResourceType resourceType);

        IPromise<Stream> LoadStreamAsync(string resourceId, ResourceType resourceType);

        void SaveStream(string resourceId, Stream stream);

        void DeleteResource(string resourceId);
    }
}
