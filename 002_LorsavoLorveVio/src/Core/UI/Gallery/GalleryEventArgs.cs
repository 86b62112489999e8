/*
 * Event data carrying the current element number for gallery change notifications.
 */
namespace Lorsavo.LorveVio.Core.UI.Gallery {
    using System;

    public class GalleryEventArgs : EventArgs {
        public int CurrentElementNumber { get; set; }
    }
}
