/*
 * Takes layers one at a time from the LayerStackManager's layer stack and gives them back as
 * single-element arrays. The manager is filled in by IoC injection in the constructor.
 */
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.MLC;

namespace DynamicUnityLayers {
    /**
     * This is an LorveVio 2.0 only provider
     */
    public class ML20DynamicLayerProvider : IDynamicLayerProvider  {
        [Inject]
        protected LayerStackManager layerStackManager;

        public ML20DynamicLayerProvider() {
            // BuildUp fills the [Inject] field, so layerStackManager can be used only after this
            // call.
            IoCContainer.Instance.BuildUp(this);
        }

        // LorveVio 2.0 supports allocating layers at runtime (that is not MLVideoOut or ARCG)
        public int AcquireUnityLayer() {
            int[] layers = layerStackManager.LayerStack.AcquireUnityLayers(1);
            if (layers != null && layers.Length > 0) {
                return layers[0];
            } else {
                // -1 means the stack handed out no layer, the same failure value the standard
                // provider returns.
                return -1;
            }
        }

        public void ReleaseUnityLayer(int layer) {
            layerStackManager.LayerStack.ReleaseUnityLayers(new int[] { layer });
        }
    }

}
