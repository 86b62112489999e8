namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// A row of items on a slideshow page.
    /// </summary>
    public class SlideshowPageRow
    {
        public SlideshowPageRow(SlideshowPage page)
        {
            Page = page;
        }

        public SlideshowPage Page { get; private set; }
    }
}
