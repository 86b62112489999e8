namespace Lorsavo.LorveVio.MLC.Graphs.Renderers
{
    /// <summary>
    /// The controller of a grid menu renderer.
    /// </summary>
    public class GridMenuRendererController
    {
        public GridMenuRendererController(GridMenuRenderer gridMenuRenderer)
        {
            GridMenuRenderer = gridMenuRenderer;
        }

        public GridMenuRenderer GridMenuRenderer { get; private set; }
    }
}
