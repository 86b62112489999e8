/*
 * Minimal graph node contract: a node exposes only its string Id.
 */
using Lorsavo.LorveVio.MLC.Graphs.Renderers;

namespace Lorsavo.LorveVio.MLC.Graphs
{
    public interface INode
    {
        string Id { get; }
    }
}
