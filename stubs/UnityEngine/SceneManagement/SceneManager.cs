// Part of the stand-in for the Unity engine. Only what is called so far: a scene is a builder the
// host registers under the scene's name (Host.RegisterScene). Loading runs the builder; the objects it
// creates belong to that scene (GameObject.scene). A single load first destroys the objects of the scene
// before (all but DontDestroyOnLoad roots); an additive load keeps them. LoadSceneAsync loads at once and
// hands back a finished operation.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        // The scene whose builder runs now; objects created meanwhile belong to it.
        internal static string buildingScene;

        public static void LoadScene(string sceneName)
        {
            Load(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Load(sceneName, mode)) return null;
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        static bool Load(string sceneName, LoadSceneMode mode)
        {
            Action build;
            if (sceneName == null || !builders.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            if (mode == LoadSceneMode.Single)
                foreach (GameObject go in Host.LiveGameObjects())
                    if (go.transform.parentTransform == null && !go.dontDestroyOnLoad) Object.Destroy(go);
            string outer = buildingScene;
            buildingScene = sceneName;
            try { build(); }
            finally { buildingScene = outer; }
            return true;
        }
    }
}
