namespace Lorsavo.LorveVio.MLC.Graphs.Renderers
{
    /// <summary>
    /// Shows a graph (as a tree, a grid menu, ...).
    /// </summary>
    public abstract class GraphRenderer
    {
        public abstract void Show(Graph graph);
    }
}
