/*
 * Hands out the lowest free layer index from 20 through 30 and records the taken ones in a list
 * that ReleaseUnityLayer removes from.
 */
using System;
using System.Collections.Generic;

namespace DynamicUnityLayers {
    public class StandardDynamicLayerProvider : IDynamicLayerProvider {

        private static int START_LAYER = 20;
        private static int MAX_LAYER = 30;

        private List<int> acquiredLayer = new List<int>();

        public StandardDynamicLayerProvider() {
        }

        // This is the default provider used on standard Unity
        public int AcquireUnityLayer() {
            // Start looking at START_LAYER on
            int layer = START_LAYER;
            // The list is sorted so the scan below finds the first gap. For example, with [20, 21,
            // 23] the counter goes 20 to 21 to 22, then stops at 23 and returns 22.
            acquiredLayer.Sort();
            foreach(int i in acquiredLayer) {
                if (i != layer) {
                    break;
                }
                layer++;
            }
            // Reached when all eleven layers from 20 through 30 are taken. The list is left
            // unchanged.
            if (layer > MAX_LAYER) {
                return -1;
            }
            acquiredLayer.Add(layer);
            return layer;
        }

        public void ReleaseUnityLayer(int layer) {
            acquiredLayer.Remove(layer);
        }
    }
}
