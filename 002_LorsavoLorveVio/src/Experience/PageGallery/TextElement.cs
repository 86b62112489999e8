namespace Lorsavo.LorveVio.Experience.PageGallery
{
    /// <summary>
    /// A text of a page, by the resource id of its text, with an optional font.
    /// </summary>
    public class TextElement : PageElement
    {
        public string TextId;
        public FontElement FontElement;
    }
}
