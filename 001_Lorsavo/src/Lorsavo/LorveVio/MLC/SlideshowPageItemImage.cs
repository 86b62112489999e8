namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// A image item of a slideshow page.
    /// </summary>
    public class SlideshowPageItemImage : SlideshowPageItemLoadable
    {
        public SlideshowPageItemImage(SlideshowPageRow row) : base(row)
        {
        }
    }
}
