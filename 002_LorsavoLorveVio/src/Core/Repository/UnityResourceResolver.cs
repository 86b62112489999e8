/*
 * Adapters that turn a file sub-path into a load executor of the form Loader(resolve, reject).
 * Constructors that take a path builder check that the file exists and store a not-found message.
 * Constructors that take only a URL builder skip that check. Loader then either rejects with a
 * ResourceException or produces the resource. WWWLoader starts its download in the constructor,
 * waits for it in a coroutine run by the Unity provider, converts the finished WWW with a supplied
 * delegate and disposes it. The static WWWLoader supplies converters for text, textures, sprites
 * and asset bundles.
 */
using System.Collections;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.UI.VideoPlayer;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Repository
{
    internal class Unity56VideoLoader
    {
        private string filePath;
        private string fileNotFoundMessage;

        /// <summary>
        /// A missing file does not throw here. The stored message makes Loader reject later, and
        /// filePath stays null.
        /// </summary>
        public Unity56VideoLoader(string fileSubpath, IUrlAndPathBuilder builder)
        {
            var fullPath = builder.GetFilePath(fileSubpath);
            if (builder.FileExists(fullPath))
            {
                filePath = builder.GetUrl(fullPath);
            }
            else
            {
                fileNotFoundMessage = "File not found: " + fullPath;
            }
        }

        /// <summary>
        /// This will always call the resolve delegate with the URL.
        /// </summary>
        public Unity56VideoLoader(string fileSubpath, IUrlBuilder builder)
        {
            filePath = builder.GetUrl(fileSubpath);
        }

        public void Loader(ResolveDelegate<Video> resolve, RejectDelegate reject)
        {
            if (!string.IsNullOrEmpty(fileNotFoundMessage))
            {
                reject(new ResourceException(fileNotFoundMessage));
            }
            else
            {
                // The video is only handed its URL; no data is loaded at this point.
                resolve(new Unity56Video(filePath));
            }
        }
    }

    internal class WWWLoader<TResource>
    {
        private IUnityProvider unityProvider;
        private WWW wwwResourceLoader;
        private ResourceFromLoadedWWW resourceFromLoadedWWW;
        private string resourceUrl;
        private string fileNotFoundMessage;

        /// <summary>
        /// When the file is missing, Start is skipped, so no WWW is created and unityProvider stays
        /// null. Loader rejects before touching either.
        /// </summary>
        public WWWLoader(IUnityProvider unityProvider, string fileSubpath, IUrlAndPathBuilder builder,
            ResourceFromLoadedWWW resourceFromLoadedWWW)
        {
            var fullPath = builder.GetFilePath(fileSubpath);
            if (builder.FileExists(fullPath))
            {
                Start(unityProvider, fileSubpath, builder, resourceFromLoadedWWW);
            }
            else
            {
                fileNotFoundMessage = "File not found: " + fullPath;
            }
        }

        public WWWLoader(IUnityProvider unityProvider, string fileSubpath, IUrlBuilder builder,
            ResourceFromLoadedWWW resourceFromLoadedWWW)
        {
            Start(unityProvider, fileSubpath, builder, resourceFromLoadedWWW);
        }

        private void Start(IUnityProvider unityProvider, string fileSubpath, IUrlBuilder builder,
            ResourceFromLoadedWWW resourceFromLoadedWWW)
        {
            this.unityProvider = unityProvider;
            this.resourceFromLoadedWWW = resourceFromLoadedWWW;
            resourceUrl = builder.GetUrl(fileSubpath);
            // The download begins at construction, not when Loader is called.
            wwwResourceLoader = new WWW(resourceUrl);
        }

        public void Loader(ResolveDelegate<TResource> resolve, RejectDelegate reject)
        {
            if (!string.IsNullOrEmpty(fileNotFoundMessage))
            {
                reject(new ResourceException(fileNotFoundMessage));
            }
            else
            {
                // A coroutine is needed because the WWW completes over later frames. Yielding it
                // suspends the loader until the download finishes.
                unityProvider.StartCoroutine(LoaderCo(resolve, reject));
            }
        }

        private IEnumerator LoaderCo(ResolveDelegate<TResource> resolve, RejectDelegate reject)
        {
            yield return wwwResourceLoader;
            // An empty error string means the download succeeded, and only then is the converter
            // called; a converter's ResourceException rejects the load.
            if (string.IsNullOrEmpty(wwwResourceLoader.error))
            {
                TResource resource = default(TResource);
                ResourceException conversionError = null;
                try
                {
                    resource = resourceFromLoadedWWW(wwwResourceLoader, resourceUrl);
                }
                catch (ResourceException ex)
                {
                    conversionError = ex;
                }

                if (conversionError == null)
                {
                    resolve(resource);
                }
                else
                {
                    reject(conversionError);
                }
            }
            else
            {
                reject(new ResourceException(string.Format("WWWLoader: could not load resource {0}, {1}", resourceUrl,
                    wwwResourceLoader.error)));
            }

            // The WWW is disposed and cleared after one load, so each instance serves a single
            // request.
            wwwResourceLoader.Dispose();
            wwwResourceLoader = null;
        }

        public delegate TResource ResourceFromLoadedWWW(WWW www, string resourceUrl);
    }

    internal static class WWWLoader
    {
        public static string TextFromWWW(WWW www, string resourceUrl)
        {
            return www.text;
        }

        public static Texture TextureFromWWW(WWW www, string resourceUrl)
        {
            Texture texture;

            // PVR textures are recognised by their URL and built from the raw bytes. Other formats
            // are decoded by WWW itself.
            if (PVRTextureUtil.IsPVRTexture(resourceUrl))
            {
                texture = PVRTextureUtil.CreateTexture(www.bytes);
            }
            else
            {
                texture = www.texture;
            }

            // The URL becomes the object's name, which ties the texture back to its source.
            texture.name = resourceUrl;
            return texture;
        }

        public static Sprite SpriteFromWWW(WWW www, string resourceUrl)
        {
            Sprite sprite;

            if (PVRTextureUtil.IsPVRTexture(resourceUrl))
            {
                sprite = PVRTextureUtil.CreateSprite(www.bytes);
            }
            else
            {
                sprite = TextureUtils.GetSprite(www.texture);
            }

            sprite.name = resourceUrl;
            return sprite;
        }

        public static AssetBundleResource AssetBundleFromWWW(WWW www, string resourceUrl)
        {
            AssetBundle assetBundle = www.assetBundle;
            if (assetBundle == null)
            {
                // A null bundle makes the converter throw a ResourceException instead of returning
                // a resource.
                ResourceException.Throw(string.Format("Loaded AssetBundle is null: {0}", resourceUrl));
            }

            return new AssetBundleResource(resourceUrl, assetBundle);
        }
    }
}
