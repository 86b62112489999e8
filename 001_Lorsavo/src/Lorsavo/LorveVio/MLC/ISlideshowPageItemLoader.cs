using System;

namespace Lorsavo.LorveVio.MLC
{
    ///<summary> 
    /// Provides methods for loading the items of the slideshow
    /// </summary>
    public interface ISlideshowPageItemLoader
    {
        /// <summary>
        /// Loads the specified item.
        /// </summary>
        /// <param name="loadableItem">The item you are going to load.</param>
        /// <param name="cbLoaded">The callback function to invoke when the item finish loading.</param>
        void Load(SlideshowPageItemLoadable loadableItem, Action<SlideshowPageItemLoadable> cbLoaded, int page);
        bool IsLoaded();

        void Unload();
    }

}
