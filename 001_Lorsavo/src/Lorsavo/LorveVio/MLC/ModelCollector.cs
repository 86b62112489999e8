/*
 * Collects the Unity models of a scene's views that load at the given levels, each once.
 */
using System;
using System.Collections.Generic;

namespace Lorsavo.LorveVio.MLC
{
    public class ModelCollector
    {
        private readonly List<UnityModel> unityModels = new List<UnityModel>();

        public IEnumerable<UnityModel> UnityModels
        {
            get { return unityModels; }
        }

        /// <summary>
        /// Clears the previous result first, so UnityModels holds only the last call's models.
        /// Models without a Unity model are skipped, and a Unity model shared by several models or
        /// views is added once. Example: levels {SceneShow} picks every model whose LoadLevel was
        /// never changed.
        /// </summary>
        public void CollectModels(Scene scene, ModelLoadLevel[] loadLevels)
        {
            unityModels.Clear();
            foreach (View view in scene.Views)
            {
                foreach (Model model in view.Models)
                {
                    if (model.UnityModel != null && Array.IndexOf(loadLevels, model.LoadLevel) >= 0 && !unityModels.Contains(model.UnityModel))
                    {
                        unityModels.Add(model.UnityModel);
                    }
                }
            }
        }
    }
}
