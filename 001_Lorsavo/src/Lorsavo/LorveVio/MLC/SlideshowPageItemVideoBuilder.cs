namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// Builds the shown form of a slideshow video item.
    /// </summary>
    public class SlideshowPageItemVideoBuilder
    {
        public SlideshowPageItemVideoBuilder(SlideshowPageItemVideo videoItem)
        {
            Item = videoItem;
        }

        public SlideshowPageItemVideo Item { get; private set; }
    }
}
