namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// A video item of a slideshow page.
    /// </summary>
    public class SlideshowPageItemVideo : SlideshowPageItemLoadable
    {
        public SlideshowPageItemVideo(SlideshowPageRow row) : base(row)
        {
        }
    }
}
