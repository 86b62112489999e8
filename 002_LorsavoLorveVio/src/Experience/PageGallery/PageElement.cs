using Lorsavo.LorveVio.Core.BasicTypes;

namespace Lorsavo.LorveVio.Experience.PageGallery
{
    /// <summary>
    /// An element of a page, with its padding (left, right, top, bottom) and scale.
    /// </summary>
    public class PageElement
    {
        public PaddingXml Padding = new PaddingXml();
        public float Scale = 1f;
    }
}
