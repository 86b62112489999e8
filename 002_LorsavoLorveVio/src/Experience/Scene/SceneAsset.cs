using System.Collections.Generic;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Scene
{
    /// <summary>
    /// The scene graph: each scene with the scenes it depends on.
    /// </summary>
    public class SceneAsset : ScriptableObject
    {
        [SerializeField]
        private List<SceneNode> sceneNodes = new List<SceneNode>();

        /// <summary>
        /// The node of the scene, or <c>null</c> if the graph does not hold it.
        /// </summary>
        public SceneNode GetSceneNode(string sceneName)
        {
            return sceneNodes.Find(node => node.SceneName == sceneName);
        }
    }
}
