// Stand-in for the ZenFulcrum Embedded Browser plug-in: what feeds a browser its input.
namespace ZenFulcrum.EmbeddedBrowser
{
    public interface IBrowserUI
    {
    }
}
