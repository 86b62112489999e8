namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// A text item of a slideshow page.
    /// </summary>
    public class SlideshowPageItemText : SlideshowPageItem
    {
        public SlideshowPageItemText(SlideshowPageRow row) : base(row)
        {
        }
    }
}
