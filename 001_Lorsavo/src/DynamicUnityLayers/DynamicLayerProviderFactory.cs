/*
 * Picks the layer provider for the DynamicUnityLayerManager: the LorveVio 2.0 layer stack's when
 * the program has registered its LayerStackManager, else the standard one.
 */
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.MLC;

namespace DynamicUnityLayers
{
    public static class DynamicLayerProviderFactory
    {
        public static IDynamicLayerProvider CreateProvider()
        {
            if (IoCContainer.IsInitialized && IoCContainer.Instance.CanResolve<LayerStackManager>())
            {
                return new ML20DynamicLayerProvider();
            }
            return new StandardDynamicLayerProvider();
        }
    }
}
