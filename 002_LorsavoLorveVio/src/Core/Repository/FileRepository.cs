/*
 * Builds a generic FileRepository from a Unity provider and a builder, then fills it with one
 * loader factory for each resource kind: text, texture, sprite, video and asset bundle. Each
 * factory takes the provider, a file subpath and the builder and returns the Loader of a newly
 * created loader object. The local and remote registration methods install identical factories and
 * differ only in their builder constraint. The remote one also logs an error when the repository's
 * builder implements the local path interface.
 */
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.UnityUtils;

namespace Lorsavo.LorveVio.Core.Repository
{
    public static class FileRepository
    {
        /// <summary>
        /// Shared by the static helpers; only the remote registration check writes to it.
        /// </summary>
        static readonly ILogger Log = LoggerFactory.GetLoggerForClass();

        /// <summary>
        /// The builder type is inferred from the argument, so callers rarely name
        /// TUrlAndPathBuilder explicitly.
        /// </summary>
        public static FileRepository<TUrlAndPathBuilder> Create<TUrlAndPathBuilder>(IUnityProvider unityProvider, TUrlAndPathBuilder builder)
            where TUrlAndPathBuilder : IAnyBuilder
        {
            return new FileRepository<TUrlAndPathBuilder>(unityProvider, builder);
        }

        /// <summary>
        /// Restricted to builders implementing IUrlAndPathBuilder, unlike the remote variant, which
        /// accepts any IUrlBuilder.
        /// </summary>
        public static void RegisterLocalWWWLoaders<TUrlAndPathBuilder>(FileRepository<TUrlAndPathBuilder> fileRepository)
            where TUrlAndPathBuilder : IUrlAndPathBuilder
        {
            // Each factory call creates a fresh loader, so no loader state is shared between
            // requests.
            fileRepository.RegisterTextLoader(
                (unityProvider, fileSubpath, urlBuilder) => new WWWLoader<string>(unityProvider, fileSubpath, urlBuilder, WWWLoader.TextFromWWW).Loader);

            fileRepository.RegisterTextureLoader(
                (unityProvider, fileSubpath, urlBuilder) => new WWWLoader<UnityEngine.Texture>(unityProvider, fileSubpath, urlBuilder, WWWLoader.TextureFromWWW).Loader);

            fileRepository.RegisterSpriteLoader(
                (unityProvider, fileSubpath, urlBuilder) => new WWWLoader<UnityEngine.Sprite>(unityProvider, fileSubpath, urlBuilder, WWWLoader.SpriteFromWWW).Loader);

            // Unity56VideoLoader takes no Unity provider, so the factory ignores that argument.
            fileRepository.RegisterVideoLoader(
                (unityProvider, fileSubpath, urlBuilder) => new Unity56VideoLoader(fileSubpath, urlBuilder).Loader);

            fileRepository.RegisterAssetBundleLoader(
                (unityProvider, fileSubpath, urlBuilder) => new WWWLoader<AssetBundleResource>(unityProvider, fileSubpath, urlBuilder, WWWLoader.AssetBundleFromWWW).Loader);
        }

        public static void RegisterRemoteWWWLoaders<TUrlAndPathBuilder>(FileRepository<TUrlAndPathBuilder> fileRepository)
            where TUrlAndPathBuilder : IUrlBuilder
        {
            // The check only logs an error; registration still goes on afterwards.
            if (typeof(IUrlAndPathBuilder).IsAssignableFrom(fileRepository.GetUrlAndPathBuilderType()))
            {
                Log.Error("Registering remote WWW loaders when a local PathBuilder is available! Use RegisterLocalWWWLoaders instead.");
            }

            fileRepository.RegisterTextLoader(
                (unityProvider, fileSubpath, urlBuilder) => new WWWLoader<string>(unityProvider, fileSubpath, urlBuilder, WWWLoader.TextFromWWW).Loader);

            fileRepository.RegisterTextureLoader(
                (unityProvider, fileSubpath, urlBuilder) => new WWWLoader<UnityEngine.Texture>(unityProvider, fileSubpath, urlBuilder, WWWLoader.TextureFromWWW).Loader);

            fileRepository.RegisterSpriteLoader(
                (unityProvider, fileSubpath, urlBuilder) => new WWWLoader<UnityEngine.Sprite>(unityProvider, fileSubpath, urlBuilder, WWWLoader.SpriteFromWWW).Loader);

            fileRepository.RegisterVideoLoader(
                (unityProvider, fileSubpath, urlBuilder) => new Unity56VideoLoader(fileSubpath, urlBuilder).Loader);

            fileRepository.RegisterAssetBundleLoader(
                (unityProvider, fileSubpath, urlBuilder) => new WWWLoader<AssetBundleResource>(unityProvider, fileSubpath, urlBuilder, WWWLoader.AssetBundleFromWWW).Loader);
        }
    }
}
