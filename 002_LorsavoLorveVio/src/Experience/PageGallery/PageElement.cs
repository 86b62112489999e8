namespace Lorsavo.LorveVio.Experience.PageGallery
{
    /// <summary>
    /// An element of a page.
    /// </summary>
    public class PageElement
    {
    }
}
