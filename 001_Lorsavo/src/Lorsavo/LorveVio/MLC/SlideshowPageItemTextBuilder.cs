namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// Builds the shown form of a slideshow text item.
    /// </summary>
    public class SlideshowPageItemTextBuilder
    {
        public SlideshowPageItemTextBuilder(SlideshowPageItemText textItem)
        {
            Item = textItem;
        }

        public SlideshowPageItemText Item { get; private set; }
    }
}
