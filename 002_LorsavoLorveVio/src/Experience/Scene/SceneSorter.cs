using System;
using Lorsavo.LorveVio.Core.Logger;
using System.Collections.Generic;
using System.Linq;
using Lorsavo.LorveVio.Core.UnityUtils;

namespace Lorsavo.LorveVio.Experience.Scene
{
    /// <summary>
    /// Scene sorting implementation.
    /// </summary>
    /// <remarks>
    /// Implements the topological sort by depth-first-search (DFS).
    /// </remarks>
    public class SceneSorter
    {
        // Logging in LorveVio
        private static ILogger Log = LoggerFactory.GetLoggerForClass();

        /// <summary>
        /// The scene graph.
        /// </summary>
        private SceneAsset sceneAsset;

        /// <summary>
        /// Already visited nodes.
        /// </summary>
        private List<string> visitedNodes = null;

        /// <summary>
        /// Currently processed nodes.
        /// </summary>
        private List<string> processNodes = null;

        /// <summary>
        /// The result: list of sorted scene names.
        /// </summary>
        private List<string> sortedNodes = null;

        /// <summary>
        ///  Initializes and prepares the a new scene-sorter.
        /// </summary>
        /// <param name="sceneAsset">The scene graph.</param>
        public SceneSorter(SceneAsset sceneAsset)
        {
            this.sceneAsset = sceneAsset;

            this.visitedNodes = new List<string>();
            this.processNodes = new List<string>();
            this.sortedNodes = new List<string>();
        }

        /// <summary>
        /// Gets a sorted list of scenes to load.
        /// </summary>
        /// <param name="sceneName">The scene-name of the root scene.</param>
        /// <returns>The sorted list of names or <c>null</c> if root scene not found.</returns>
        public List<string> GetSortedScenes(string sceneName)
        {
            // cleanup
            visitedNodes.Clear();
            processNodes.Clear();
            sortedNodes.Clear();

            // find root scene
            SceneNode root = sceneAsset.GetSceneNode(sceneName);
            if (root != null)
            {
                TraverseDfs(root);
            }
            else
            {
                Log.ErrorFormat("Could not find scene '{0}'", sceneName);
                return null;
            }

            return sortedNodes;
        }

        /// <summary>
        /// Recursive topological sorting of scene graph by DFS.
        /// </summary>
        /// <param name="sceneNode">The scene node to process.</param>
        private void TraverseDfs(SceneNode sceneNode)
        {
            // mark current node visited and processing
            visitedNodes.Add(sceneNode.SceneName);
            processNodes.Add(sceneNode.SceneName);

            // visit nodes
            foreach (string sceneName in sceneNode.ReferencedScenes)
            {
                if (!visitedNodes.Contains(sceneName))
                {
                    // non visited node
                    SceneNode childNode = sceneAsset.GetSceneNode(sceneName);
                    if (childNode != null)
                    {
                        TraverseDfs(childNode);
                    }
                    else
                    {
                        Log.ErrorFormat("Could not find child scene '{0}'", sceneName);
                    }
                }
                else if (processNodes.Contains(sceneName))
                {
                    // cycle detected
                    Log.Error("Detected a cycle in the scene-graph for the scene: " + sceneName);
                }
            }

            // mark done
            processNodes.Remove(sceneNode.SceneName);
            sortedNodes.Add(sceneNode.SceneName);
        }
    }
}
