namespace Lorsavo.LorveVio.MLC.Graphs.Renderers
{
    /// <summary>
    /// Shows a graph as a tree.
    /// </summary>
    public class TreeRenderer : GraphRenderer
    {
        /// <summary>
        /// The graph shown last.
        /// </summary>
        public Graph Graph { get; private set; }

        public override void Show(Graph graph)
        {
            Graph = graph;
        }
    }
}
