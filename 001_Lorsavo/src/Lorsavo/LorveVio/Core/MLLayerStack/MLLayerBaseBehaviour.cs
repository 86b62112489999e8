/*
 * The scene part of a layer: the game object (from a layer prefab) that holds the layer's cameras
 * and content, and the dispatcher of its zoom gestures.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.Core.MLLayerStack
{
    public class MLLayerBaseBehaviour : MonoBehaviour
    {
        private readonly ZoomGestureDispatcher zoomGestureDispatcher = new ZoomGestureDispatcher();

        public ZoomGestureDispatcher ZoomGestureDispatcher
        {
            get { return zoomGestureDispatcher; }
        }
    }
}
