/*
 * Contracts for acquiring and releasing Unity layers at runtime, each exposing its number, cull
 * mask and name.
 */
namespace DynamicUnityLayers
{
	public interface IDynamicLayer {

	    int Layer { get; }

        int CullMask { get; }

	    string Name { get; }

        void Release();
	}

    public interface IDynamicLayerProvider
    {
        int AcquireUnityLayer();

        void ReleaseUnityLayer(int layer);
    }
}
