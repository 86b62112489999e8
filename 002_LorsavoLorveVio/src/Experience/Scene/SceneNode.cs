using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Scene
{
    /// <summary>
    /// A scene of the scene graph with the scenes it needs loaded.
    /// </summary>
    [Serializable]
    public class SceneNode
    {
        [SerializeField]
        private string sceneName;

        [SerializeField]
        private List<string> referencedScenes = new List<string>();

        public string SceneName
        {
            get { return sceneName; }
        }

        public IEnumerable<string> ReferencedScenes
        {
            get { return referencedScenes; }
        }
    }
}
