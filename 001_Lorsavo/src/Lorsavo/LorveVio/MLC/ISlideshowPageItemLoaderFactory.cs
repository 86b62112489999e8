namespace Lorsavo.LorveVio.MLC
{
    ///<summary> 
    /// Provides methods for creating the item loader, which is use to load the items in the slideshow.
    /// </summary>
    public interface ISlideshowPageItemLoaderFactory
    {
        /// <summary>
        /// Creates the image loader.
        /// </summary>
        /// <param name="imageItem">The image item.</param>
        SlideshowPageItemImageLoader CreateImageLoader(SlideshowPageItemImage imageItem);

        /// <summary>
        /// Creates the video loader.
        /// </summary>
        /// <param name="videoItem">The video item.</param>
        SlideshowPageItemVideoLoader CreateVideoLoader(SlideshowPageItemVideo videoItem);
    }
}
