namespace Lorsavo.LorveVio.MLC.Graphs
{
    /// <summary>
    /// A graph of nodes that a graph renderer can show in place of the main menu.
    /// </summary>
    public class Graph
    {
    }
}
