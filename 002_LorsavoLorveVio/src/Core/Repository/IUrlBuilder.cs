/*
 * Turns a file subpath into a URL, as one kind of IAnyBuilder.
 */
namespace Lorsavo.LorveVio.Core.Repository
{
    public interface IUrlBuilder : IAnyBuilder
    {
        string GetUrl(string fileSubpath);
    }
}
