namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// Builds the shown form of a slideshow image item.
    /// </summary>
    public class SlideshowPageItemImageBuilder
    {
        public SlideshowPageItemImageBuilder(SlideshowPageItemImage imageItem)
        {
            Item = imageItem;
        }

        public SlideshowPageItemImage Item { get; private set; }
    }
}
