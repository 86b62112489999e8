namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// A slideshow item whose content an item loader loads (images and videos).
    /// </summary>
    public abstract class SlideshowPageItemLoadable : SlideshowPageItem
    {
        protected SlideshowPageItemLoadable(SlideshowPageRow row) : base(row)
        {
        }
    }
}
