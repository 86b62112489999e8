namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// Loads the video of a slideshow video item.
    /// </summary>
    public class SlideshowPageItemVideoLoader
    {
        public SlideshowPageItemVideoLoader(SlideshowPageItemVideo videoItem)
        {
            Item = videoItem;
        }

        public SlideshowPageItemVideo Item { get; private set; }
    }
}
