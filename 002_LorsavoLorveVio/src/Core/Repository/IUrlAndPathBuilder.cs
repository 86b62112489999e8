/*
 * Combines URL building and file path building into one builder contract.
 */
namespace Lorsavo.LorveVio.Core.Repository
{
    public interface IUrlAndPathBuilder : IUrlBuilder, IPathBuilder
    {
    }
}
