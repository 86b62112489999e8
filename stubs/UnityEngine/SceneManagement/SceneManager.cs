// Part of the stand-in for the Unity engine. Only what is called so far: a scene is a builder the
// host registers under the scene's name (Host.RegisterScene); LoadScene destroys the objects of the
// scene before (all but DontDestroyOnLoad roots) and runs the builder.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        public static void LoadScene(string sceneName)
        {
            Action build;
            if (sceneName == null || !builders.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            foreach (GameObject go in Host.LiveGameObjects())
                if (go.transform.parentTransform == null && !go.dontDestroyOnLoad) Object.Destroy(go);
            build();
        }
    }
}
