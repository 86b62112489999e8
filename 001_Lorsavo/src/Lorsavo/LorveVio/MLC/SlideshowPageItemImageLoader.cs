namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// Loads the image of a slideshow image item.
    /// </summary>
    public class SlideshowPageItemImageLoader
    {
        public SlideshowPageItemImageLoader(SlideshowPageItemImage imageItem)
        {
            Item = imageItem;
        }

        public SlideshowPageItemImage Item { get; private set; }
    }
}
