namespace Lorsavo.LorveVio.MLC.Graphs.Renderers
{
    /// <summary>
    /// The controller of a tree renderer.
    /// </summary>
    public class TreeRendererController
    {
        public TreeRendererController(TreeRenderer treeRenderer)
        {
            TreeRenderer = treeRenderer;
        }

        public TreeRenderer TreeRenderer { get; private set; }
    }
}
