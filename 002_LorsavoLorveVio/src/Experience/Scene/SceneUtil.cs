using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Scene
{
    /// <summary>
    /// System independent scene querying.
    /// </summary>
    public class SceneUtil
    {
        /// <summary>
        /// Gets name of currently active scene.
        /// </summary>
        /// <returns>The current scene name.</returns>
        public static string GetCurrentSceneName()
        {
            Debug.LogError("This method is not supported on this platform");
            return string.Empty;
        }

        /// <summary>
        /// Gets a list of all child scene names build into the current project.
        /// </summary>
        /// <returns>The child scene names.</returns>
        public static List<string> GetSceneNames()
        {
            Debug.LogError("This method is not supported on this platform");
            return new List<string>();
        }

        /// <summary>
        /// Gets the list of all root game objects in each child scene.
        /// </summary>
        /// <returns>The root game objects.</returns>
        public static List<GameObject> GetSceneRootObjects()
        {
            Debug.LogError("This method is not supported on this platform");
            return new List<GameObject>();
        }

        #region Utilities

        private static string GetSceneName(string scenePath)
        {
            return Path.GetFileNameWithoutExtension(scenePath);
        }

        #endregion
    }
}
