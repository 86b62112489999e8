/*
 * Hands out Unity layer indices by name and counts how many users hold each one. The first
 * GetLayer for a name takes an index from the provider that the factory picks once, and later
 * calls for the same name share that same object and add one to its count. Callers give the layer
 * back through IDynamicLayer.Release. When the count reaches zero, the shared object calls the
 * manager's private ReleaseLayer, which returns the index to the provider and forgets the name.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.MLC;

namespace DynamicUnityLayers {
    /**
     * This class manages the dynamic layer
     * The PPI scene doesn't know how to allocate and release layers
     * so GUIs have to request one via the DynamicUnityLayerManager
     */
	public class DynamicUnityLayerManager {

        private static DynamicUnityLayerManager instance = null;
        private IDynamicLayerProvider provider;
        private ILogger logger;
        
        protected ILogger Log {
            get {
                if (logger == null) {
                    logger = LoggerFactory.GetLogger<DynamicUnityLayerManager>();
                }
                return this.logger;
            }
        }

        private DynamicUnityLayerManager()
        {
            // The provider is fixed for the lifetime of the singleton, so every layer acquired and
            // released goes through the same allocator.
            provider = DynamicLayerProviderFactory.CreateProvider();
        }

        public static DynamicUnityLayerManager Instance {
            get {
                if (instance == null) {
                    instance = new DynamicUnityLayerManager();
                }
                return instance;
            }
        }

        /*
         * The unity layer value are shared and once acquired is taken
         * until released so we need to ref count this
         */
        private Dictionary<string, DynamicLayer> acquiredLayers = new Dictionary<string, DynamicLayer>();

        // Request a dynamic unity layer
        public IDynamicLayer GetLayer(string layerName) {
            DynamicLayer dynamicLayer;
            // A name already held returns the same object, so all users see the same Layer and
            // CullMask. Each call adds one reference that needs its own Release.
            if (acquiredLayers.TryGetValue(layerName, out dynamicLayer)) {
                dynamicLayer.IncrementRef();
            } else {
                dynamicLayer = new DynamicLayer(this, layerName, provider.AcquireUnityLayer());
                dynamicLayer.IncrementRef();
                // The count is raised before the object is stored, so the first caller starts it
                // at 1.
                acquiredLayers[layerName] = dynamicLayer;
                Log.InfoFormat("Dynamic layer {0} acquired at: {1}", layerName, dynamicLayer.Layer);
            }
            return dynamicLayer;
        }


        // Internal interface used by the dynamic layer to release the layer back
        private void ReleaseLayer(DynamicLayer dynamicLayer) {
            this.provider.ReleaseUnityLayer(dynamicLayer.Layer);
            // Removing the name lets a later GetLayer with that name acquire a fresh index instead
            // of reusing the released entry.
            this.acquiredLayers.Remove(dynamicLayer.Name);
            Log.InfoFormat("Dynamic layer {0} ({1}) released", dynamicLayer.Name, dynamicLayer.Layer);
        }

        // This implements the IDynamicLayer interface and is shared by all user of that layer
        private class DynamicLayer : IDynamicLayer {

            private DynamicUnityLayerManager manager;
            private int layer = -1;
            private int? refCount = 0;
            private string name = string.Empty;

            public DynamicLayer(DynamicUnityLayerManager manager, string name, int layer) {
                this.layer = layer;
                this.name = name;
                this.manager = manager;
            }

            public int Layer {
                get {
                    return layer;
                }
            }

            public int CullMask {
                get {
                    // Bit mask for camera culling: layer 20 gives 1 << 20 = 1048576, so the masks
                    // of several layers combine with bitwise OR.
                    return 1 << layer;
                }
            }

            public string Name {
                get {
                    return name;
                }
            }

            public void IncrementRef() {
                this.refCount++;
            }

            public void Release() {
                this.refCount--;
                // The layer goes back to the manager only when the last holder releases, which is
                // when the count drops to zero.
                if (this.refCount <= 0) {
                    this.manager.ReleaseLayer(this);
                }
            }
        }
    }
}
