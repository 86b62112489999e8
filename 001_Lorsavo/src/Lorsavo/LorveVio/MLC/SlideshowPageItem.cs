namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// An item in a row of a slideshow page.
    /// </summary>
    public abstract class SlideshowPageItem
    {
        protected SlideshowPageItem(SlideshowPageRow row)
        {
            Row = row;
        }

        public SlideshowPageRow Row { get; private set; }
    }
}
