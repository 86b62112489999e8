/*
 * Wraps a loaded Unity AssetBundle and the path it came from, and lets callers list, check and
 * load its assets. The first time a GameObject is loaded under a given name, its renderers'
 * shaders are re-resolved by name, and then a fresh copy is returned. Destroy unloads everything
 * loaded from the bundle and then disposes, while Dispose and the finalizer (through the main
 * thread's dispatcher) unload only the bundle itself.
 */
namespace Lorsavo.LorveVio.Core.Repository
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using IoC;
    using Logger;
    using UnityUtils;
    public class AssetBundleResource : IDisposable
    {
        private static readonly Lorsavo.LorveVio.Core.Logger.ILogger Log = LoggerFactory.GetLoggerForClass();
        private string assetBundlePath;
        private AssetBundle assetBundle;
        private bool isDisposed;
        /// <summary>
        /// Holds the names whose shaders were already re-resolved; the check in LoadAsset adds each
        /// name once, so later loads skip the renderer walk.
        /// </summary>
        private List<string> refreshedAssets = new List<string>();

        public AssetBundleResource(string assetBundlePath, AssetBundle assetBundle)
        {
            this.assetBundlePath = assetBundlePath;
            this.assetBundle = assetBundle;
        }

        public static void Destroy(AssetBundleResource assetBundleResource)
        {
            Log.Info("Destroy asset-bundle: " + assetBundleResource.assetBundlePath);
            assetBundleResource.Unload(true);
            assetBundleResource.Dispose();
        }

        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        public bool Contains(string name)
        {
            return assetBundle.Contains(name);
        }

        public T LoadAsset<T>(string name) where T : UnityEngine.Object
        {
            // The cast throws if the asset is not a T; a missing name gives null, which skips the
            // refresh.
            var asset = (T) assetBundle.LoadAsset(name);
            var assetObject = asset as GameObject;
            if (assetObject != null && !refreshedAssets.Contains(name))
            {
                refreshedAssets.Add(name);
                /*
                 * NOTE: This is a workaround to make sure referenced shaders
                 * by AssetBundle are used. If we want to directly call
                 * LoadAsset, we will need to reload the same asset again,
                 * which causes duplicate copy of the same object in the
                 * memory. Current approach doesn't cause duplicate objects.
                 * However, it's less efficient.
                 * */
                RefreshShader(assetObject);
            }
            return (T) assetBundle.LoadAsset(name);
        }

        public string[] GetAssetNames()
        {
            return assetBundle.GetAllAssetNames();
        }

        public UnityEngine.Object GetFirstAsset()
        {
            var names = GetAssetNames();
            if (names.Length > 0)
            {
                // An empty bundle gives an empty array, so this returns null instead of indexing.
                return LoadAsset<UnityEngine.Object>(names[0]);
            }
            return null;
        }

        public void Unload(bool unloadAllObjects)
        {
            assetBundle.Unload(unloadAllObjects);
        }

        private void RefreshShader(GameObject assetObject)
        {
            // Passing true also collects renderers on inactive children, so their shaders are
            // re-resolved too.
            Renderer[] renderers = assetObject.GetComponentsInChildren<Renderer>(true);
            foreach (var renderer in renderers)
            {
                foreach (var material in renderer.sharedMaterials)
                {
                    if (material != null)
                    {
                        // Changes the shared material, so every object using that material gets
                        // the re-resolved shader.
                        material.shader = Shader.Find(material.shader.name);
                    }
                    else
                    {
                        Log.Warn("Material is 'null' for the game-object: " + renderer.gameObject.name);
                    }
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls, including a later finalizer run, return here at once.
            if (isDisposed)
            {
                return;
            }
            if (assetBundle != null)
            {
                // Passing false leaves objects already loaded from the bundle alive.
                assetBundle.Unload(false);
                UnityEngine.Object.Destroy(assetBundle);
                assetBundle = null;
            }
            isDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~AssetBundleResource()
        {
            // The finalizer runs on the collector's thread, and Unity's calls belong to the main
            // thread: the release goes to the dispatcher that the Unity provider runs each frame.
            IUnityProvider unityProvider;
            if (IoCContainer.Instance.TryResolve(out unityProvider))
            {
                unityProvider.Dispatcher.Dispatch(() => Dispose(false));
            }
        }
    }
}
