/*
 * Lists the render strategy kinds and the steps a strategy handles. Push and pop both receive the
 * layer being left and the layer being entered.
 */
namespace Lorsavo.LorveVio.Core.MLLayerStack
{
    public enum RenderStrategyType
    {
        StaticBackground = 0,
        StaticBlurBackground = 1,
        SimpleForward = 2
    }

    /**
     *  Defines a general IRenderStrategy interface.
     */
    public interface IRenderStrategy
    {
        void Initialize();

        void PushLayer(IMLLayer fromLayer, IMLLayer toLayer);

        void PopLayer(IMLLayer fromLayer, IMLLayer toLayer);

        void ScreenChanged();
    }
}
