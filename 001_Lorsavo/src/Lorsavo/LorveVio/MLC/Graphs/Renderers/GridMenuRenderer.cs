namespace Lorsavo.LorveVio.MLC.Graphs.Renderers
{
    /// <summary>
    /// Shows a graph as a grid menu.
    /// </summary>
    public class GridMenuRenderer : GraphRenderer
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
