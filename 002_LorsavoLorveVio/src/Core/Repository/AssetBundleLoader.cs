/*
 * Loads an asset bundle from local storage and reports the result through resolve and reject
 * callbacks. The constructor checks that the file exists and, if so, starts the asynchronous load
 * at once. Loader later either rejects with the stored missing-file message or starts a coroutine
 * that waits for the load and hands over the bundle.
 */
using System.Collections;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Repository
{
    internal class AssetBundleLoader
    {
        private IUnityProvider unityProvider;
        private AssetBundleCreateRequest assetBundleCreateRequest;
        private string resourceUrl;
        private string fileNotFoundMessage;

        public AssetBundleLoader(IUnityProvider unityProvider, string fileSubpath, IUrlAndPathBuilder builder)
        {
            var fullPath = builder.GetFilePath(fileSubpath);
            if (builder.FileExists(fullPath))
            {
                Start(unityProvider, fileSubpath, builder);
            }
            else
            {
                // When this message is set, no load is started and unityProvider stays unassigned;
                // Loader returns before touching either.
                fileNotFoundMessage = "File not found: " + fullPath;
            }
        }

        private void Start(IUnityProvider unityProvider, string fileSubpath, IUrlBuilder builder)
        {
            this.unityProvider = unityProvider;
            this.resourceUrl = builder.GetUrl(fileSubpath);

            // The first seven characters of the URL are dropped, and the rest is used as the file
            // path for the load.
            var path = resourceUrl.Substring(7);
            assetBundleCreateRequest = AssetBundle.LoadFromFileAsync(path);
        }

        public void Loader(ResolveDelegate<AssetBundleResource> resolve, RejectDelegate reject)
        {
            if (!string.IsNullOrEmpty(fileNotFoundMessage))
            {
                reject(new ResourceException(fileNotFoundMessage));
                return;
            }

            unityProvider.StartCoroutine(LoaderCo(resolve, reject));
        }

        /// <summary>
        /// Yields one frame at a time until the load request completes, then resolves with the
        /// bundle, or rejects when Unity returned none.
        /// </summary>
        private IEnumerator LoaderCo(ResolveDelegate<AssetBundleResource> resolve, RejectDelegate reject)
        {
            while (!assetBundleCreateRequest.isDone) yield return null;

            if(assetBundleCreateRequest.assetBundle != null)
            {
                resolve(new AssetBundleResource(resourceUrl, assetBundleCreateRequest.assetBundle));
            }
            else
            {
                reject(new ResourceException(string.Format("AssetBundleLoader: could not load assetbundle {0}", resourceUrl)));
            }
        }
    }
}
