using System;
using System.Collections;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using ILogger = Lorsavo.LorveVio.Core.Logger.ILogger;

namespace Lorsavo.LorveVio.Experience.Scene
{
    /// <summary>
    /// Implementation of the <see cref="ISceneManager"/> service.
    /// </summary>
    public class SceneManager : ISceneManager
    {
        // Logging in LorveVio
        private static ILogger Log = LoggerFactory.GetLoggerForClass();

        /// <summary>
        /// Provides the unity engine interfaces.
        /// </summary>
        private IUnityProvider unityProvider = null;

        /// <summary>
        /// Sorts the scenes in the scene graph.
        /// </summary>
        private SceneSorter sceneSorter = null;
        private Dictionary<string, SceneBehaviour> loadedScenes = null;

        private Coroutine sceneLoaderCoroutine = null;

        /// <summary>
        /// The currently loaded progress of the new scene.
        /// </summary>
        public float LoadingProgress { get; private set; }

        /// <summary>
        /// Event invoked when a new scene is loaded.
        /// </summary>
        public event EventHandler<SceneEventArgs> SceneLoadedEvent;

        /// <summary>
        /// Event invoked when a new scene is unloaded.
        /// </summary>
        public event EventHandler<SceneEventArgs> SceneUnloadedEvent;

        /// <summary>
        /// Is the current loading process finished?
        /// </summary>
        public bool IsLoadingFinished { get; private set; }

        public SceneManager(IUnityProvider unityProvider, SceneAsset sceneAsset)
        {
            this.unityProvider = unityProvider;
            this.sceneSorter = new SceneSorter(sceneAsset);
            this.loadedScenes = new Dictionary<string, SceneBehaviour>();
        }

        /// <inherit/>
        /// <param name="name">The name of the scene.</param>
        /// <param name="scene">The <see ref="SceneBehaviour"/> reference.</param>
        public void RegisterScene(string name, SceneBehaviour scene)
        {
            Log.Info("Register the scene: " + name);

            loadedScenes.Add(name, scene);

            OnSceneLoadedEvent(new SceneEventArgs(name));
        }

        /// <inherit/>
        /// <param name="name">The name of the scene.</param>
        public void UnregisterScene(string name)
        {
            Log.Info("Un-register the scene: " + name);

            loadedScenes.Remove(name);

            OnSceneUnloadedEvent(new SceneEventArgs(name));
        }


        /// <inherit/>
        public bool LoadScene(string name)
        {
            Log.Info("Try loading scene: " + name);

            LoadingProgress = 0f;
            List<string> scenesToLoad = sceneSorter.GetSortedScenes(name);
            if (scenesToLoad != null) {
                IsLoadingFinished = false;

                if (sceneLoaderCoroutine != null) {
                    // abort current loading process
                    unityProvider.StopCoroutine(sceneLoaderCoroutine);
                }
                sceneLoaderCoroutine = unityProvider.StartCoroutine(LoadSceneAsync(scenesToLoad));
                return true;
            }
            else {
                Log.ErrorFormat("Could not start fade because new scene '{0}' was not found", name);
            }
            return false;
        }

        public void UnloadScene(string name) 
        {
            List<string> scenesToLoad = sceneSorter.GetSortedScenes(name);
            if (scenesToLoad != null)
                UnloadScene(scenesToLoad);
            IsLoadingFinished = true; // forces that no loading is tried
        }

        /// <inherit/>
        public bool IsSceneLoaded(string name)
        {
            return loadedScenes.ContainsKey(name);
        }

        /// <summary>
        /// Loads a sorted scene list asynchronously.
        /// </summary>
        /// <param name="scenesToLoad">The sorted scenes to load.</param>
        private IEnumerator LoadSceneAsync(ICollection<string> scenesToLoad)
        {
            // unload all scenes
            UnloadScene(loadedScenes.Keys, scenesToLoad);

            // clean-up from previous scenes
            unityProvider.UnloadUnusedAssets();

            LoadingProgress = 0f;
            float sceneLoadingTime = 1 / (float)scenesToLoad.Count;
            foreach (string scene in scenesToLoad)
            {
                // update scene-loader progress
                float currentLoadingProgress = LoadingProgress;

                // Don't load scene if already loaded
                if (IsSceneLoaded(scene))
                {
                    LoadingProgress = currentLoadingProgress + sceneLoadingTime;
                    continue;
                }

                // wait for scene to become ready for loading
                while (!Application.CanStreamedLevelBeLoaded(scene))
                {
                    yield return null;
                }

                // load scene
                AsyncOperation loadingProgress = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene, UnityEngine.SceneManagement.LoadSceneMode.Additive);
                while (!loadingProgress.isDone)
                {
                    // calculate total progress
                    float sceneProgress = loadingProgress.progress * sceneLoadingTime;
                    LoadingProgress = currentLoadingProgress + sceneProgress;

                    yield return null;
                }

                // wait until scene is registered
                while (!IsSceneLoaded(scene))
                {
                    yield return null;
                }
            }

            // done
            LoadingProgress = 1f;
            IsLoadingFinished = true;
        }

        /// <summary>
        /// Unloads a queue of scenes.
        /// </summary>
        /// <param name="scenesToUnload">The scenes to unload.</param>
        /// <param name="ignoreScenes">The scenes not to unload.</param>
        private void UnloadScene(ICollection<string> scenesToUnload, ICollection<string> ignoreScenes = null)
        {
            foreach (string scene in scenesToUnload)
            {
                SceneBehaviour sceneBehaviour = null;
                if (!loadedScenes.TryGetValue(scene, out sceneBehaviour))
                {
                    Log.WarnFormat("Can not unload the scene '{0}'. The scene does not exists", scene);
                    continue;
                }

                if (sceneBehaviour.IsPersistent)
                    continue;

                if (ignoreScenes == null || !ignoreScenes.Contains(scene))
                {
                    Log.Info("Unload scene: " + scene);
                    UnityEngine.Object.Destroy(sceneBehaviour.gameObject);
                }
               
                
            }
        }

        /// <summary>
        /// Notify new scene is loaded.
        /// </summary>
        /// <param name="sceneArgs">The scene loaded arguments.</param>
        private void OnSceneLoadedEvent(SceneEventArgs sceneArgs)
        {
            EventHandler<SceneEventArgs> sceneLoadedEvent = SceneLoadedEvent;

            if (sceneLoadedEvent != null)
                sceneLoadedEvent(this, sceneArgs);
        }

        /// <summary>
        /// Notify new scene is unloaded.
        /// </summary>
        /// <param name="sceneArgs">The scene unloaded arguments.</param>
        private void OnSceneUnloadedEvent(SceneEventArgs sceneArgs)
        {
            EventHandler<SceneEventArgs> sceneUnloadedEvent = SceneUnloadedEvent;

            if (sceneUnloadedEvent != null)
                sceneUnloadedEvent(this, sceneArgs);
        }
    }
}
