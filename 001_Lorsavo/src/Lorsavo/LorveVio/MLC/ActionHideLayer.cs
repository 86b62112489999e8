/*
 * The history action that hides the top layer of the layer stack.
 */
namespace Lorsavo.LorveVio.MLC
{
    public class ActionHideLayer : IExecutable
    {
        private readonly LayerStackManager layerStackManager;

        public ActionHideLayer(LayerStackManager layerStackManager)
        {
            this.layerStackManager = layerStackManager;
        }

        public void Execute()
        {
            var top = layerStackManager.LayerStack.Top;
            if (top != null)
            {
                layerStackManager.LayerStack.Pop(top);
            }
        }
    }
}
