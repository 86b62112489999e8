/*
 * Hands out the layers of the layer stack. AcquireLayer creates a layer of the asked type on a copy
 * of its prefab (the layer prefab whose game object is named after the layer type) and initializes
 * it; Release takes it off the stack (stopping its fade), gives its Unity layers back and destroys
 * the copy.
 */
using System;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.MLLayerStack;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    public class LayerStackManager
    {
        private static readonly Lorsavo.LorveVio.Core.Logger.ILogger Log = LoggerFactory.GetLoggerForClass();

        private readonly MLLayerBaseBehaviour[] layerPrefabs;

        public LayerStackManager(MLLayerStack layerStack, MLLayerBaseBehaviour[] layerPrefabs)
        {
            LayerStack = layerStack;
            this.layerPrefabs = layerPrefabs ?? new MLLayerBaseBehaviour[0];
        }

        public MLLayerStack LayerStack { get; private set; }

        public T AcquireLayer<T>() where T : MLLayerBase, new()
        {
            string layerName = typeof(T).Name;
            MLLayerBaseBehaviour prefab = Array.Find(layerPrefabs, p => p != null && p.name == layerName);
            if (prefab == null)
            {
                Log.ErrorFormat("No layer prefab named {0}", layerName);
                return null;
            }

            var behaviour = UnityEngine.Object.Instantiate(prefab);
            behaviour.name = layerName;

            var layer = new T();
            layer.InitializeLayer(LayerStack, behaviour);
            return layer;
        }

        public void Release<T>(T layer) where T : MLLayerBase
        {
            LayerStack.Remove(layer);
            layer.ReleaseLayer();
            UnityEngine.Object.Destroy(layer.LayerGameObject);
        }
    }
}
