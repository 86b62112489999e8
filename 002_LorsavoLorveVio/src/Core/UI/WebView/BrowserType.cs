/*
 * The web view back ends a web view behaviour can report.
 */
namespace Lorsavo.LorveVio.Core.UI.WebView
{
    public enum BrowserType
    {
        Unknown,
        UniWebView,
        Webkit
    }
}
