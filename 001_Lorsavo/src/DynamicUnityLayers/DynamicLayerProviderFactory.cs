/*
 * Picks the layer provider for the DynamicUnityLayerManager.
 */
namespace DynamicUnityLayers
{
    public static class DynamicLayerProviderFactory
    {
        public static IDynamicLayerProvider CrateProvider()
        {
            return new StandardDynamicLayerProvider();
        }
    }
}
